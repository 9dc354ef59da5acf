using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// Opposite expectation to the throttle helpers: after the offset, power must stay on, PLA_2
    /// must be ACK/ATN-answered and the PTx must not throttle.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper
    {
        internal QI_TesterCommCfg ObjComm { get; set; }
        internal QIvalidationhelper QIPktData { get; set; }
        internal TestCaseDetails _testCase { get; set; }
        internal QITestResult _testobj { get; set; }
        /// <summary>
        /// Main Method to add all the logics to execute Sub case
        /// Verify if PTx responds to PLA_2 and does not throttle 
        /// after PTx applied the Offset (with Hi XC)
        /// </summary>
        /// <returns>Return status of sub case</returns>
        public bool ValidateSubTest()
        {
            try
            {
                // All three results use sub-index 1, unlike the throttle helpers, which number
                // theirs 1 and 2.
                QITestResult itest1 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                  "Verify PTx does not remove the power signal "), 1);
                QITestResult itest2 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                   "Verify PTx responded with ACK/ATN for PLA_2 packets "), 1);
                QITestResult itest3 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                   "Verify PTx does not throttle while sending ACK to PLA_2 packets "), 1);
                (int nACKResp, int nNAKResp, int nATNResp) nPLA_1Response = (0, 0, 0);
                // With no power transfer phase, only itest1 is added, through the fallback below.
                QIPhaseControl qIPhase_PTx_Power_Transfer = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QIPktData);
                if (qIPhase_PTx_Power_Transfer != null)
                {
                    #region Method to Verify Negotiated Power Stabilizes and Not Power Removal
                    /*** Method to verify Negotiated Power Stabilizes and Not Power Removal ***/
                    var (isPwrStsblzd, isPwrRmvedSig, power_StsBlzd_qimsg) = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest1,
                                                qIPhase_PTx_Power_Transfer.qIMsgs, QIPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.Ideal);
                    #endregion Method to Verify Negotiated Power Stabilizes and Not Power Removal
                    if (isPwrStsblzd)
                    {
                        #region Once Power Stabilizes, Apply offset check 
                        /*** Once Power Stabilizes, Apply offset check ***/
                        //Applying offset
                        int offsetValue = -72;
                        // The offset is -72; the same value is passed to the response check so
                        // that its helper can match the offset assertion.
                        ObjComm.obj_MPPhelper.verifyShutDownAfterOffset(itest1, QIPktData.FWassersionMsgs, QIPktData.qIMsgs, 
                                                                offsetValue, power_StsBlzd_qimsg.dStartTime);
                        nPLA_1Response = verifyPTXRespondsForPLA2Packet(itest2, QIPktData.qIMsgs, power_StsBlzd_qimsg.iMsgInd,
                            QIPktData.FWassersionMsgs, offsetValue);
                        // The throttle check runs whenever at least one ACK was seen, so itest3
                        // is evaluated before it is reported.
                        if (nPLA_1Response.nACKResp > 0)
                            verifyPowerThrottlingWhenACKResponse(itest3, QIPktData.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.NAK, power_StsBlzd_qimsg.iMsgInd,
                                isAfterOFFset: true, assersion: QIPktData.FWassersionMsgs, expectedOffset: offsetValue);
                        _testobj.AddTest((nPLA_1Response.nACKResp > 0) ?
                                                             new List<QITestResult>() { itest1, itest2, itest3 }
                                                             : new List<QITestResult>() { itest1, itest2 }, true);
                        #endregion Once Power Stabilizes, Apply offset check 
                    }

                }
                // Adds itest1 on its own when the block above added nothing. This relies on
                // TestList holding only this run's results; a count already at 2 or more would
                // skip it.
                if (_testobj.TestList.Count <= 1) _testobj.AddTest(itest1, true);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            // Always false; the outcome is in the added results.
            return false;
        }
        /// <summary>
        /// Method to Write Logics to verify PTx reponded for PLA_2 after applying offset.
        /// </summary>
        /// <param name="itest"> Test Result Object</param>
        /// <param name="qimssgs"> QI Mssg List Object</param>
        /// <param name="StartIndex">Offset applied Msg INdex</param>
        /// <returns>Response of PLA_2 after off set apply</returns>
        public (int ACKResp, int NAKResp, int ATNResp) verifyPTXRespondsForPLA2Packet(QITestResult itest, List<QIMsg> qimssgs, int StartIndex,
            List<AssersionMsg> assersionMsgs, int expectedOffsetValue)
        {
            (int ACKResp, int NAKResp, int ATNResp) result = (0, 0, 0);
            List<QIMsg> PLA_Two_Response;
            try
            {
                // Collects PLA_2 packets answered by ACK, ATN or NAK after the stabilised-power
                // message index; the offset arguments let the helper check packets against the
                // expected offset.
                PLA_Two_Response = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets
                                            (qimssgs, MsgType.Power_Loss_Accounting_2, new List<MsgType>() { MsgType.ACK, MsgType.ATN, MsgType.NAK }, StartIndex, 0, MsgDecodedEnum.Failed,true,assersionMsgs, expectedOffsetValue);
                if (PLA_Two_Response.Count > 0)
                {
                    // The tuple fields do not match their names: NAKResp holds the ATN count and
                    // ATNResp holds the NAK count. The log text below reads them the same way, so
                    // the numbers it prints are correct.
                    result.ACKResp = PLA_Two_Response.Count(x => x.msgType == MsgType.ACK);
                    result.NAKResp = PLA_Two_Response.Count(x => x.msgType == MsgType.ATN);
                    result.ATNResp = PLA_Two_Response.Count(x => x.msgType == MsgType.NAK);
                    // && binds tighter than ||. The test fails when any NAK is seen, or when there
                    // are at most one ACK and at most one ATN. Example: 2 ACK, 0 ATN, 0 NAK
                    // passes; 1 ACK, 1 ATN fails.
                    itest.UpdateTestResult((result.ACKResp <= 1 && result.NAKResp <= 1 || result.ATNResp != 0) ? TestResult.TagFailed : TestResult.TagPassed);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PLA_Two_Response.FirstOrDefault(), $"PTx responded to PLA_2 packet with " +
                        $"{result.ACKResp} ACK, {result.NAKResp} ATN and {result.ATNResp} NAK");
                }
                else { itest.UpdateTestResult(TestResult.TagTestLog); itest.UpdateTestDesc("Response not found for PLA_2", -1); }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            return result;
        }
		/// <summary>
        /// Method to Write Logics to verify PTx does not throttle while responding to PLA_2 after offset the power.
        /// </summary>
        /// <param name="itest"> Test Result Object</param>
        /// <param name="qIMsgs">QI Msg data</param>
        /// <param name="expectedMssgType">Expected Msg type as decoded enum</param>
        /// <param name="responseMsgType">Response Msg type as decoded enum</param>
        /// <param name="startIndex">Start index of msg</param>
        /// <param name="endIndex">Ending index of msg</param>
        /// <param name="isAfterOFFset">true if off set applied</param>
        public void verifyPowerThrottlingWhenACKResponse(QITestResult itest, List<QIMsg> qIMsgs, MsgType expectedMssgType, MsgType responseMsgType,
            int startIndex = 0, int endIndex = 0, bool isAfterOFFset = false, List<AssersionMsg> assersion=null, int expectedOffset=0)
        {
            try
            {
                AssersionMsg ctrlerrorfw = null;
                // After the offset, counting starts at the first PRECTPPR_OFFSET assertion's index
                // instead of startIndex; if there is none, startIndex is used.
                if (isAfterOFFset && assersion?.Count > 0) ctrlerrorfw = assersion.Find(x => x.msgType == MsgType.PRECTPPR_OFFSET);
                // Every expected packet answered with responseMsgType counts as a throttle event,
                // so an empty list means a pass.
                List<QIMsg> qimssgs = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse
                                              (qIMsgs, expectedMssgType, responseMsgType, ctrlerrorfw?.iMsgInd ?? startIndex, endIndex);
                if (qimssgs.Count == 0) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.TagPassed, "PTx does not Throttle for any PLA_2 packet");
                else ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.TagFailed, $"PTx does Throttle for one or more PLA_2 packet", qimssgs.First(), qimssgs.FirstOrDefault().dStartTime, qimssgs.LastOrDefault().dStopTime);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
    }
}
