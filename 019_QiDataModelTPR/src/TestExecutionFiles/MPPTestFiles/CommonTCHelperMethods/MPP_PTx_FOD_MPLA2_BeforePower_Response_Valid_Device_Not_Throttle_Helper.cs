/*
 * Checks that during 360 kHz MPP power transfer the transmitter answers PLA_2 packets, does not
 * remove power and does not throttle. ValidateSubTest finds the power transfer phase and confirms
 * the configuration packet was sent. It verifies shutdown against a fixed offset. It then counts
 * the ACK, ATN and NAK responses to PLA_2 with verifyPTXRespondsForPLA2Packet. The throttling
 * check with verifyPowerThrottlingWhenACKResponse runs only if at least one ACK came back. Results
 * go to _testobj as a group of two or three. The searches themselves are done by helper methods on
 * ObjComm.obj_MPPhelper.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTx_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper
    {
        internal QI_TesterCommCfg ObjComm { get; set; }
        internal QIvalidationhelper QIPktData { get; set; }
        internal TestCaseDetails _testCase { get; set; }
        internal QITestResult _testobj { get; set; }


        public bool ValidateSubTest()
        {
            try
            {
                // All three results use the same ordinal 1.
                QITestResult powerSignalRemoved = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not remove the power signal ", 1);
                QITestResult ptxSendsResponsePLA_2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx responded with ACK/ATN for PLA_2 packets ", 1);
                QITestResult VerifyPtxThrottlingWhenSendingAckForPLA_2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx does not throttle while sending ACK to PLA_2 packets ", 1);
                // ACK, ATN and NAK counts; they stay 0 if the phase or configuration packet is
                // missing.
                var (testPass1, testPass2, testPass3) = (0, 0, 0);
                // The helper is given powerSignalRemoved and may update it when the phase is
                // missing.
                QIPhaseControl _360Phase = ObjComm.obj_MPPhelper.verify360PTPhase(powerSignalRemoved, QIPktData, false, MsgType.PTx_ControlError);
                if(_360Phase != null)
                {
                    // The configuration packet's start time and message index anchor every check
                    // that follows.
                    var (configBytePacketSent, negPhaseOK, qiMsgCfgbytePacket) = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(powerSignalRemoved, _360Phase.qIMsgs, QIPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.Ideal);                    
                    if (configBytePacketSent)
                    {
                        // The same offset is passed to the shutdown check and to both response
                        // searches, so they all use one reference point.
                        var _expectedOffset = -72;
                        ObjComm.obj_MPPhelper.verifyShutDownAfterOffset(powerSignalRemoved, QIPktData.FWassersionMsgs, QIPktData.qIMsgs, _expectedOffset, qiMsgCfgbytePacket.dStartTime);
                        (testPass1, testPass2, testPass3) = verifyPTXRespondsForPLA2Packet(ptxSendsResponsePLA_2, QIPktData.qIMsgs, qiMsgCfgbytePacket.iMsgInd, QIPktData.FWassersionMsgs, _expectedOffset);                    
                        // The throttling check runs whenever at least one ACK was seen, so the
                        // throttle result is evaluated before it is added.
                        if (testPass1>0)
                            verifyPowerThrottlingWhenACKResponse(VerifyPtxThrottlingWhenSendingAckForPLA_2, QIPktData.qIMsgs, MsgType.Power_Loss_Accounting_2, MsgType.NAK, qiMsgCfgbytePacket.iMsgInd, 0, true, QIPktData.FWassersionMsgs, _expectedOffset);
                        // With no ACK, the throttle result is left out because it was never
                        // evaluated.
                        _testobj.AddTest((testPass1 > 0) ? new List<QITestResult> { powerSignalRemoved, ptxSendsResponsePLA_2, VerifyPtxThrottlingWhenSendingAckForPLA_2 } : new List<QITestResult> { powerSignalRemoved, ptxSendsResponsePLA_2 }, true);
                    

                        }
                }

                // With zero or one result already present, powerSignalRemoved is added here; this
                // covers the paths where nothing was added above.
                if (_testobj.TestList.Count <= 1) _testobj.AddTest(powerSignalRemoved, true); //in case the phases are missing and above method are not able to add the test result. 

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            // Returns false on every path; outcomes are reported only through _testobj.
            return false;
        }

        /// <summary>
        /// Collects the transmitter's responses to PLA_2 packets from StartIndex and returns how
        /// many of each kind were found. It passes when there is at least one ACK or ATN and no
        /// NAK. For example, 3 ACK, 0 ATN and 0 NAK passes, while 2 ACK, 1 ATN and 1 NAK fails. If
        /// the helper throws, the counts stay (0, 0, 0) and itest is left as it was.
        /// </summary>
        public (int ptxRespondsACKCount, int ptxRespondsATNCount, int ptxRespondsNAKCount) verifyPTXRespondsForPLA2Packet(QITestResult itest, List<QIMsg> qimssgs, int StartIndex, List<AssersionMsg> assersionMsgs, int expectedOffsetValue)
        {
            var ptxResponseCount = (0, 0, 0);
            try
            {
                var resposnes = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(qimssgs, MsgType.Power_Loss_Accounting_2, new List<MsgType> { MsgType.ACK, MsgType.ATN, MsgType.NAK }, StartIndex, 0,MsgDecodedEnum.PTxResponseToPkt, true, assersionMsgs, expectedOffsetValue);
                // An empty response list gives NotTested rather than FAIL, and all counts stay 0.
                if (resposnes.Count > 0)
                {
                    ptxResponseCount.Item1 = resposnes.Count(x => x.msgType == MsgType.ACK);
                    ptxResponseCount.Item2 = resposnes.Count(x => x.msgType == MsgType.ATN);
                    ptxResponseCount.Item3 = resposnes.Count(x => x.msgType == MsgType.NAK);
                    itest.UpdateTestResult(((ptxResponseCount.Item1 >= 1 || ptxResponseCount.Item2 >= 1) && ptxResponseCount.Item3 == 0) ? TestResult.PASS : TestResult.FAIL);
                    // The mapping uses the first response found, whatever its type.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, resposnes.FirstOrDefault(), string.Format("PTx responded to PLA_2 packet with {0} ACK, {1} ATN and {2} NAK", ptxResponseCount.Item1, ptxResponseCount.Item2, ptxResponseCount.Item3));
                
                }
                else
                {
                    itest.UpdateTestResult(TestResult.NotTested);
                    itest.UpdateTestDesc("Response not found for PLA_2", -1);
                }
                    
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            return ptxResponseCount;
        }

        /// <summary>
        /// This tests validates the requirement that may or may not be met with existing setup. 
        /// Check's the Power throttling occurence after Ack response to any of the user sent packet ex pla2, PLA etc also SSCFG Key
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="qIMsgs"></param>
        /// <param name="expectedMssgType"></param>
        /// <param name="responseMsgType"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="isAfterOFFset"></param>
        /// <param name="assersion"></param>
        /// <param name="expectedOffset"></param>
        public void verifyPowerThrottlingWhenACKResponse(QITestResult itest, List<QIMsg> qIMsgs, MsgType expectedMssgType, MsgType responseMsgType, int startIndex = 0, int endIndex = 0, bool isAfterOFFset = false, List<AssersionMsg> assersion = null,int expectedOffset=0)
        {
            try
            {
                AssersionMsg current = null;
                // When an offset is requested and assertions are present, the search starts at the
                // first pulse-frequency assertion's message index. Otherwise, or if no such
                // assertion exists, it starts at startIndex.
                if (isAfterOFFset && assersion?.Count > 0)
                    current =current= assersion.Find(x => x.msgType == MsgType.PTx_Assertion_Pulse_Frequency);
                List<QIMsg> dectect = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIMsgs, expectedMssgType, responseMsgType, current?.iMsgInd ?? startIndex, endIndex);
                // Each expectedMssgType packet answered with responseMsgType counts as throttling,
                // so an empty list passes. The caller passes NAK as the response type.
                if (dectect.Count == 0)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.PASS, "PTx does not Throttle for any PLA_2 packet");
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "PTx does Throttle for one or more PLA_2 packets", dectect.First(), dectect.FirstOrDefault().dStartTime, dectect.LastOrDefault().dStopTime);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }
}
