/*
 * Checks that the PTx answers PLA packets in fast mode from one capture. The constructor registers
 * an expected 360 kHz power-transfer packet list that includes PLA. ExecuteTestcase starts test 5
 * and stores the capture in one helper. ValidateTest first sets the three result items and, from
 * the test-case enum, the response expected for the second PLA group. Only then does it call
 * ValidateSubTest, which reads both frequency assertions and the stop index from tcParams and
 * verifies the PT phase. It then splits the PLA packets: the first seven must be ACKed, and the
 * next eight must get the expected response (NAK, or none for the NOC variant). The gap between
 * consecutive later PLAs must not exceed 300 ms.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_PLA_FAST_MODE : TCExecutionAbstract
    {
        #region AssersionMsg 
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        #endregion

        #region Helper routines
        /// <summary>
        /// CAT_None here means the PTx must send no response to the second PLA group.
        /// </summary>
        private MsgType ExpectedResponseChange = MsgType.CAT_None;
        /// <summary>
        /// Created in ValidateTest and shared by every step; ValidateSubTest depends on them being
        /// set first.
        /// </summary>
        private QITestResult itest1=null, itest2=null, itest3=null;
        #endregion

        #region Constructor
        public MPP_PRX_CPX_POW_PLA_FAST_MODE()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Shared flag set through the type, so it affects every case that reads MPP_Helper.
            MPP_Helper.isMultipleCondition = true;
            // The expected packet list for the 360 kHz PT phase includes PLA, and it is registered
            // with the helper before any validation.
            List<PacketDataModel> PktDataLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.CAT_SS_MPP_PLA);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_360_kHz,
                                                       Phase_Type.Power_transfer_Phase, PktDataLst, false);
        }
        #endregion
        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait is the per-case constant multiplied by the number of selected cases; it is
            // computed even when this case is not selected.
            int iWaitForMsg = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.RPP56_66;
                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, notApplicableState: true, positionInfo: 0);
                ObjComm.waitforvalidMsgs(10, iWaitForMsg, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_Test, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return functionReturnValue;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                if (testCase.TestCaseEnum == TestCaseList_TPT.MPP_PRX_CPX_POW_PLA_PLR_FAST_MODE)
                {
                    itest1 = new QITestResult("Verify MPP power transfer phase", 1);
                    itest2 = new QITestResult("Validate tpla_fast [<=300ms]", 2);
                    itest3 = new QITestResult("Track PLA packets responses", 3);
                    // Cloaked PLAs in this variant must each be answered with NAK.
                    ExpectedResponseChange = MsgType.CAT_SS_MPP_NAK;
                }
                else if (testCase.TestCaseEnum == TestCaseList_TPT.MPP_PRX_CPX_POW_PLA_PLR_FAST_MODE_NOC)
                {
                    itest1 = new QITestResult("Verify MPP power transfer phase", 1);
                    itest2 = new QITestResult("Validate tpla_fast [<=300ms]", 2);
                    itest3 = new QITestResult("Track PLA packets responses", 3);
                    // In the NOC variant any response to a cloaked PLA counts as a failure.
                    ExpectedResponseChange = MsgType.CAT_None;
                }

                //Test Case Passing condition
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return functionReturnValue;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            try
            {
                // The stop index is taken from tcParams rather than searched in this capture; the
                // start index begins at 0 and is advanced by the checks below.
                int StIndex = 0, SpIndex = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // Both assertion checks record into itest1, and a failure leaves itest2 and itest3
                // untouched.
                if (!(ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StIndex, "128kHz", true)))
                    return functionReturnValue;

                if (!(ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StIndex, "360kHz", true)))
                    return functionReturnValue;
                bool bStatus;
                (bStatus, StIndex) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StIndex, SpIndex, false, true);
                if (bStatus)
                {
                    // Inclusive window from the PT-phase start to the stop index, in capture
                    // order.
                    var AllPLAPkts = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.CAT_SS_MPP_PLA && x.iMsgInd >= StIndex && x.iMsgInd <= SpIndex);
                    ValidateStep_2_3_4(QiPktData, AllPLAPkts);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
            finally
            {
                // All three items are reported even after an early return or an exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj,
                    new List<QITestResult>() { itest1, itest2, itest3 });
            }
            return functionReturnValue;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// Needs at least 15 PLAs. Indexes 0 to 6 must get ACK, indexes 7 to 14 must get the case's
        /// expected response, and any PLA after the fifteenth is ignored.
        /// </summary>
        private void ValidateStep_2_3_4(QIvalidationhelper QiPktData,List<QIMsg> AllPLAPkts)
        {
            try
            {
                if (AllPLAPkts == null || AllPLAPkts.Count < 15)
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc("[INC] PRx failed to send atleast 15 PLA packets", -1);
                    return;
                }

                var PLA_AckPkt = AllPLAPkts.GetRange(0, 7);
                var PLA_with_Cloak = AllPLAPkts.GetRange(7, 8);
                // Because && binds before ||, this list holds PLAs after the last ACK-group packet
                // plus every Control Error packet regardless of position.
                var ResponsePkts = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > PLA_AckPkt.LastOrDefault().iMsgInd && x.msgType == MsgType.CAT_SS_MPP_PLA) || x.msgType == MsgType.CAT_SS_MPP_Control_Error);
                // The ACK group only checks responses; tpla_fast is computed for the cloaked group
                // alone.
                VerifyResponseWithResType(QiPktData, PLA_AckPkt, ResponsePkts, MsgType.CAT_SS_MPP_ACK, false);
                VerifyResponseWithResType(QiPktData, PLA_with_Cloak, ResponsePkts, ExpectedResponseChange, true);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
        }
        /// <summary>
        /// Each PLA's response is looked up in the full qIMsgs list; the second list is used only
        /// for the tpla_fast gaps. Status1 starts true and any mismatch clears it, with its reason
        /// appended to testDesc.
        /// </summary>
        private void VerifyResponseWithResType(QIvalidationhelper QiPktData, List<QIMsg> PlaPkt, 
            List<QIMsg> PLA_with_Cloak,MsgType expectedResponse=MsgType.CAT_None, bool calculateTpla_fast = false)
        {
            try
            {
                bool Status1 = true;
                string testDesc = string.Empty;
                for (int i = 0; i < PlaPkt.Count; i++)
                {
                    var responsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, PlaPkt[i]);
                    VerifyExpectedMsg_Mute(PlaPkt, expectedResponse, ref Status1, ref testDesc, i, responsePkt);
                }
                UpdatetestDesc(PlaPkt, expectedResponse, Status1, testDesc);
                if (calculateTpla_fast)
                {
                    Validatetpla_fast(PlaPkt, PLA_with_Cloak);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
        }
        /// <summary>
        /// Both PLA groups write into itest3. A mismatch sets INCOMPLETE, not FAIL, with the
        /// collected reasons. Otherwise the description covers the group's first to last PLA time
        /// in milliseconds.
        /// </summary>
        private void UpdatetestDesc( List<QIMsg> PlaPkt,MsgType expectedResponse,bool Status1,string testDesc)
        {
            try
            {
                if (!Status1 && !string.IsNullOrEmpty(testDesc))
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc(testDesc, -1);
                }
                else
                {
                    if (expectedResponse != MsgType.CAT_None)
                        testDesc = $"Received proper {expectedResponse} reponses for PLA packets from ";
                    else testDesc = "PTx muted responses properly for PLA packets from ";
                    // Keeps an INCOMPLETE set by the other group from being turned into PASS.
                    if (itest3.TestResult != TestResult.INCOMPLETE)
                        itest3.UpdateTestResult(TestResult.PASS);
                    if (expectedResponse == MsgType.CAT_SS_MPP_ACK)
                    {
                        // Only the ACK group is mapped to a packet index and time span; the other
                        // group only gets a description.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                            itest3, PlaPkt.First().GlobalPktIndex, PlaPkt.First().dStartTime, PlaPkt.Last().dStartTime,
                            testDesc + " [" + PlaPkt.First().dStartTime.FormatTime(Units.mSecs) + " ~ " +
                            PlaPkt.Last().dStartTime.FormatTime(Units.mSecs) +
                            "]");
                    }
                    else
                    {
                        itest3.UpdateTestDesc(testDesc + " [" +
                            PlaPkt.First().dStartTime.FormatTime(Units.mSecs) + " ~ " +
                            PlaPkt.Last().dStartTime.FormatTime(Units.mSecs) +
                            "]", -1);
                    }

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
        }
        /// <summary>
        /// With an expected type, a missing or different response fails the packet. With CAT_None,
        /// any response fails it. Each reason starts on a new line of testDesc.
        /// </summary>
        private void VerifyExpectedMsg_Mute(List<QIMsg> PlaPkt, MsgType expectedResponse, ref bool Status, ref string testDesc, int i, QIMsg responsePkt)
        {
            try
            {
                if (expectedResponse != MsgType.CAT_None)
                {
                    if (responsePkt != null)
                    {
                        if (responsePkt.msgType != expectedResponse)
                        {
                            Status = false;
                            testDesc += string.Format("\n Response set for PLA packet at {0} is {1}",
                                responsePkt.dStartTime.FormatTime(Units.mSecs), responsePkt.msgType);
                        }
                    }
                    else
                    {
                        Status = false;
                        testDesc += "\n PTx failed to set Response for PLA packet at " +
                            PlaPkt[i].dStartTime.FormatTime(Units.mSecs);
                    }
                }
                else
                {
                    if (responsePkt != null)
                    {
                        Status = false;
                        testDesc += "\n PTx failed to mute the Response for PLA at " +
                            PlaPkt[i].dStartTime.FormatTime(Units.mSecs);
                    }
                }
            }
            catch (Exception ex) {
                Status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
        }
        /// <summary>
        /// Compares adjacent entries of the response list; only pairs where both are PLA count, so
        /// a Control Error between two PLAs removes that pair. Up to seven pairs are checked, which
        /// is the number of gaps between eight cloaked PLAs. Times are in seconds and converted to
        /// ms; for example, 1.20 s and 1.45 s give 250 ms (pass), while 1.20 s and 1.55 s give 350
        /// ms (fail).
        /// </summary>
        private bool Validatetpla_fast(List<QIMsg> PlaPkt,List<QIMsg> PLA_with_Cloak)
        {
            bool functionReturnValue = false;
            try
            {
                int matchcount = 0; string testDesc1 = string.Empty;
                // Starting at double.MinValue lets the first gap always become the maximum.
                bool Status1 = true; double tpla_fast = double.MinValue;
                QIMsg plapkt = null;
                for (int i = 0; i < PLA_with_Cloak.Count - 1; i++)
                {
                    var cmpkt1 = PLA_with_Cloak[i];
                    var cmpkt2 = PLA_with_Cloak[i + 1];
                    if (cmpkt1.msgType != MsgType.CAT_SS_MPP_PLA || cmpkt2.msgType != MsgType.CAT_SS_MPP_PLA)
                        continue;
                    var tpla = (cmpkt2.dStartTime - cmpkt1.dStartTime) * 1000;
                    // Tracks the largest gap and the first packet of that pair for the measurement
                    // record.
                    if (tpla > tpla_fast) 
                    { 
                        tpla_fast = tpla;// Calculation of tpla from devguide(2.9.4) 
                        plapkt = cmpkt1;
                    }

                    if (tpla <= 300)
                    {
                        testDesc1 += string.Format("PASS: PLA Timestamp [{0}s, {1}s] - tpla_fast: {2}ms \n", cmpkt1.dStartTime, cmpkt2.dStartTime, tpla);
                    }
                    else
                    {
                        Status1 = false;
                        testDesc1 += string.Format("FAIL: PLA Timestamp [{0}s, {1}s] - tpla_fast: {2}ms \n", cmpkt1.dStartTime, cmpkt2.dStartTime, tpla);
                    }

                    matchcount++;
                    if (matchcount == 7)
                        break;
                }

                // One gap over 300 ms fails itest2; all other gaps must be within the limit.
                if (Status1) itest2.UpdateTestResult(TestResult.PASS);
                else
                    itest2.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PlaPkt.First().GlobalPktIndex, PlaPkt.First().dStartTime,
                PlaPkt.Last().dStartTime,
                 testDesc1);
                // Stores the largest gap in milliseconds, stamped with the start time of that
                // pair's first PLA.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tpla_fast, plapkt.dStartTime, tpla_fast, Measurement_Unit.Time_Second, Measurement_Unit_Prefix.Milli));
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex); }
            return functionReturnValue;
        }
    }
}
