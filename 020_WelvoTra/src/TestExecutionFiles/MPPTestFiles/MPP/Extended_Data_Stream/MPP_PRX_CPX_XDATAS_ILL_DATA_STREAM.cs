/*
 * Runs one compliance test in two phases. ExecuteTestcase launches sub-test 6 in the low-power
 * phase and stores one validation helper from the captured messages, and ValidateTest passes it to
 * ValidateSubTest; both phases depend on IS_AUTH_SUPPORTED, set in the constructor.
 * ValidateSubTest moves a start index forward through two assertion checks and the EDS check, then
 * fills three sub-results: the ATN/DSR-POLL check, whether every flagged PRx packet in the window
 * got a reply, and whether any listed system or streamer message type occurs anywhere in the
 * capture. GetAuthPktsPRx fills a caller-supplied list with the flagged packets and returns every
 * windowed message, which ValidateResponseForAuthPkts searches for replies.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM : TCExecutionAbstract
    {
        ///// 128kHZ assertion check flag
        AssersionMsg _128kHzAssertion = null;
        ///// 360kHZ assertion check flag
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set once in the constructor; when false, no capture or validation runs and the test
        /// result is left untouched.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Gets the shared communication object before the support check, which goes through its
        /// MPP helper; the helper list stays empty until ExecuteTestcase runs.
        /// </summary>
        public MPP_PRX_CPX_XDATAS_ILL_DATA_STREAM()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.PowerTransmitter);//Check only PTx, because a valid EDS req by Qi spec for PTx
        }
        public override void PreExecutionCheck()
        {
            //Empty
        }
        public override bool ExecuteTestcase()
        {
            bool RetVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The wait is the per-case constant times the number of selected test cases.
                int TestDurInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.LOW_POWER_TPT, true, 0);
                ObjComm.waitforvalidMsgs(10, TestDurInSec,
                    ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // One helper per run; ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Purpose64, testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            // RetVal is never assigned, so this returns false on every path; the result object
            // carries the outcome.
            return RetVal;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool RetVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the overall result merged in by ValidateSubTest.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // No stored helper means nothing was captured, so the run is inconclusive
                    // rather than failed.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return RetVal;
        }
        /// <summary>
        /// The start index begins at 0 and may be advanced by ref by each assertion check and
        /// ValidateEDS, so the ATN and auth checks see only later messages up to the stop index. A
        /// failed assertion check returns early, with both checks writing into itest1. The finally
        /// block merges all three sub-results into testobj on every path, including an exception.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            QITestResult itest1 = new QITestResult("Verify PRx responded with DSR/POLL for PTx ATN", 1);
            QITestResult itest2 = new QITestResult("Validate PTx responds to all Auth Packets", 2);
            QITestResult itest3 = new QITestResult("Validate QI EPP are supported or not", 3);

            try
            {
                int iMsgStInd = 0;
                int iMsgSpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool rtVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref iMsgStInd, "128kHz");
                if (!rtVal) { return RetVal; }

                rtVal = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref iMsgStInd, "360kHz");
                if (!rtVal) { return RetVal; }
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref iMsgStInd, iMsgSpInd);
                // Scans the full capture rather than the window, so this result does not depend on
                // the indices advanced above.
                ValidateQIEPPPkts(QiPktData.allmgs, itest3);
                ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, itest1, iMsgStInd, iMsgSpInd, Constants_MPP_TPT.PTphasePkts);

                // Filled in place by GetAuthPktsPRx; the list it returns holds every windowed
                // message and becomes the search space for replies.
                List<QIMsg> AuthenticationPktsPRx = new List<QIMsg>();
                List<QIMsg> qiList = GetAuthPktsPRx(QiPktData, iMsgStInd, iMsgSpInd, AuthenticationPktsPRx, itest2);
                ValidateResponseForAuthPkts(itest2, AuthenticationPktsPRx, qiList);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
            }
            return RetVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //Empty
        }
        /// <summary>
        /// Stops at the first flagged packet without a reply; e.g. with five packets where the
        /// third has none, itest2 becomes inconclusive and the fourth and fifth are not checked. An
        /// empty input list is also inconclusive.
        /// </summary>
        private void ValidateResponseForAuthPkts(QITestResult itest2, List<QIMsg> AuthenticationPktsPRx, List<QIMsg> qiList)
        {
            try
            {
                if (AuthenticationPktsPRx.Count > 0)
                {
                    foreach (QIMsg msg in AuthenticationPktsPRx)
                    {
                        QIMsg authRes = ObjComm.obj_MPPhelper.GetQImessageResponse(qiList, msg, MsgDecodedEnum.SDC, MsgDecodedEnum.SDC);
                        if (authRes == null)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, msg, "[INC] PTx failed to respond for PRx Auth Packet(" + StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS) + ")");
                            break;
                        }
                    }
                    // Reached with a non-inconclusive result only when every packet found a reply;
                    // the pass mapping spans the start times of the first and last packets.
                    if (itest2.TestResult != TestResult.FAIL_INCONCLUSIVE)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, AuthenticationPktsPRx.First().GlobalPktIndex, AuthenticationPktsPRx.First().dStartTime, AuthenticationPktsPRx.Last().dStartTime, "PTx responded for all the PRx Auth packets \n Last Auth packet found at " + StaticHelpers.FormatTime(AuthenticationPktsPRx.Last().dStartTime, Units.SECONDS));
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    itest2.UpdateTestDesc("[INC]: PRx failed to send Auth packets");
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Returns every message of any category inside the inclusive window. It adds to
        /// AuthenticationPktsPRx only PRx packets whose type is in SADTMessagesList or is 0xFF4800
        /// or 0xFF3800, and whose anomaly flag decodes to 1; a packet without that element is left
        /// out. Because the list is filled in place, packets added before an exception remain in
        /// it.
        /// </summary>
        List<QIMsg> GetAuthPktsPRx(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> AuthenticationPktsPRx, QITestResult itest)
        {
            List<QIMsg> AuthenticationPktsPTx = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
            QIMsgElement msgEle;
            try
            {
                //Get All Auth mesages
                foreach (QIMsg msg in AuthenticationPktsPTx)
                {
                    if (msg.msgCategory == MsgCategory.PRX && (Constants_MPP_TPT.SADTMessagesList.Contains(msg.msgType) || (int)msg.msgType == 0xFF4800 || (int)msg.msgType == 0xFF3800))
                    {
                        msgEle = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ClockAnomalyFlag);
                        if (msgEle?.DecodedVal == 1)
                        {
                            AuthenticationPktsPRx.Add(msg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return AuthenticationPktsPTx;
        }
        /// <summary>
        /// Any message of the listed types anywhere in allmsgs fails itest, with the mapping
        /// running from the first match's start to the last match's stop. With no match, itest
        /// passes and the method returns true; after an exception it returns false.
        /// </summary>
        private bool ValidateQIEPPPkts(List<iMsg> allmsgs, QITestResult itest)
        {
            bool RetVal = false;

            try
            {

                List<iMsg> clockSYNCright = new List<iMsg>();
                foreach (iMsg msgquery in allmsgs)
                {
                    if (msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans || msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_NBBPP ||
                           msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_zero || msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_zero_NBBPP ||
                           msgquery.msgType == MsgType.Sys_Streamer_Info || msgquery.msgType == MsgType.Sys_Streamer_Info_NBBPP ||
                           msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_session_switch || msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_session_switch_NBBPP ||
                           msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_idle || msgquery.msgType == MsgType.Sys_ModeTransit_PowTrans_idle_NBBPP ||
                           msgquery.msgType == MsgType.Sys_Streamer_Debug || msgquery.msgType == MsgType.Sys_Streamer_Debug_NBBPP ||
                           msgquery.msgType == MsgType.Auxiliary_Data_Transport_7_Odd)
                    {
                        clockSYNCright.Add(msgquery);
                    }
                }
                // A single matching message is enough for FAIL; the description reports the first
                // match's start time.
                if (clockSYNCright.Count > 0)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, clockSYNCright.First().iMsgInd, clockSYNCright.First().dStartTime, clockSYNCright.Last().dStopTime, "[FAIL] QI EPP Packets are found at " + StaticHelpers.FormatTime(clockSYNCright.First().dStartTime, Units.SECONDS));
                }
                else
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc("QI EPP are not Supported");
                    RetVal = true;
                }
            } catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return RetVal;
        }
    }
}
