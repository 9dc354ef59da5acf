/*
 * Runs an MPP active-phase test on the PTx SPP coil and checks the extended data stream exchange
 * that follows the cloaked power transfer end. ExecuteTestcase captures the traffic, and
 * ValidateTest passes the first capture to ValidateSubTest or marks the test INCONCLUSIVE.
 * ValidateSubTest anchors on the cloak exit message and requires authentication requests from the
 * stream server that started before it. It then collects stream control, stream data and ADT
 * packets sent or received after the exit. From these it picks the packets answering the open and
 * close controls and the first sent ADT packet. It also joins the trimmed payloads of the received
 * ADT packets into s1. Five sub-results are filled by the private Validate methods. The finally
 * block adds all five to testobj, even after an early return or exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Extended_Data_Stream
{
    public class MPP_PTX_CPX_XDATAS_CLOAK_COMPATIBILITY_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return (true); }
        public override bool ExecuteTestcase()
        {
            bool IsTCExecuted = (false);
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eTestCoil = CoilType.PTxSPP;
                // The first argument is 10, and the test starts in MPP_Active_Phase rather than
                // the cloak phase.
                ObjComm.startTestCase_MPP(10, eTestCoil, MPP_TestCase_Phase.MPP_Active_Phase, true, true);
                ObjComm.Pol_UserInteractions(TestAction.UpdateCouplingCoil, CoilType.PRx15W);
                ObjComm.Pol_UserInteractions(TestAction.UpdateTestCoil, eTestCoil);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), eTestCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return IsTCExecuted;
        }
        public override bool ValidateTest()
        {
            bool IsTCExecuted = (false);
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun");
            }
            return IsTCExecuted;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = (false);
            // These five sub-results are numbered 1 to 5. Each is added in the finally block, so
            // all five are reported on every path.
            QITestResult stream_response_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify stream_response_1 (response to SADC/open)", 1);
            QITestResult stream_response_2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify stream_response_2 (response to SADT)", 2);
            QITestResult stream_response_3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify stream_response_3 (response to SADC/close)", 3);
            QITestResult CERTIFICATE = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CERTIFICATE (s1) length", 4);
            QITestResult s1_HeaderResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify first byte of s1 is 0x12", 5);
            try
            {
                // Authentication requests come from the stream server's own list, not from the
                // captured QiPktData.
                var authMessageList = ObjComm.m_StrmSrv.AuthMsgList;
                // The cloak exit is searched for among the firmware assertion messages, and the
                // first match is used as the time anchor.
                var cloak_exit = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.msg_type_cloaked_power_transfer_end);
                if (cloak_exit == null)
                {
                    string cloakMessage = "Cloak exit sequence not found";
                    // Without a cloak exit, all five sub-results share one INCONCLUSIVE
                    // description. The early return still runs the finally block that adds them.
                    UpdateIncnclusiveWithDescription(new List<QITestResult>{stream_response_1,
                        stream_response_2,stream_response_3,CERTIFICATE,s1_HeaderResult},cloakMessage);
                    return (retVal);
                }

                // Only requests whose start time is earlier than the cloak exit stop time count.
                // With none, every sub-result is marked INCONCLUSIVE.
                var lastAuthReqCommandsBeforeCloakExits = authMessageList.FindAll(x => x.dStartTime < cloak_exit.dStopTime);
                if(lastAuthReqCommandsBeforeCloakExits==null||lastAuthReqCommandsBeforeCloakExits.Count==0)
                {
                    string cloakMessage = "TPR failed to send GET_CERTIFICATE request before Cloak. Verify setup and rerun";
                    UpdateIncnclusiveWithDescription(new List<QITestResult>{stream_response_1,
                        stream_response_2,stream_response_3,CERTIFICATE,s1_HeaderResult},cloakMessage);
                    return (retVal);
                }
                // Only packets that start strictly after the cloak exit stop time are kept, and
                // only stream control, stream data or ADT types.
                var sadtPktsAfterExitCloak = QiPktData.qIMsgs.FindAll(x => x.dStartTime > cloak_exit.dStopTime && (x.msgType == MsgType.msg_type_data_stream_control ||
                x.msgType == MsgType.msg_type_stream_data || ObjComm.obj_MPPhelper.isS_ADT(x.msgType)));
                //Verify  stream_response_1(response to SADC/open)
                var SADC_OPEN = sadtPktsAfterExitCloak.Find(x => x.msgType == MsgType.msg_type_data_stream_control && x.iMsgElements.GetMsgElement(MsgDecodedEnum.STREAM_CONTROL_OPCODE).DecodedVal == 4 && x.msgCategory == MsgCategory.Sent);//SADT Open
                // This takes the first stream data packet with a higher message index than the
                // sent opcode 4 control. If no such control exists, the predicate is false for
                // every packet and the result is null.
                var stream_response_1_sadt = sadtPktsAfterExitCloak.Find(x => SADC_OPEN != null && x.iMsgInd > SADC_OPEN.iMsgInd && x.msgType == MsgType.msg_type_stream_data);// SADT
                //Verify  stream_response_2(response to SADT)
                var sadtSentBeforeOpen = sadtPktsAfterExitCloak.Find(x => CommonHelper.allSADTPackets.Contains(x.msgType) && x.msgCategory == MsgCategory.Sent);
                //Verify  stream_response_3(response to SADC/close)
                var allSadtsRec = sadtPktsAfterExitCloak.FindAll(x => CommonHelper.allSADTPackets.Contains(x.msgType) && x.msgCategory == MsgCategory.Received);
                // The close control is found the same way, using opcode 3 and the sent direction.
                // Its answer is likewise the first later stream data packet.
                var SADC_CLOSE = sadtPktsAfterExitCloak.Find(x => x.msgType == MsgType.msg_type_data_stream_control && x.iMsgElements.GetMsgElement(MsgDecodedEnum.STREAM_CONTROL_OPCODE).DecodedVal == 3 && x.msgCategory == MsgCategory.Sent);//SADT Close
                // If SADC_CLOSE is null, this stays null, and ValidateStreamResponse3 reports
                // INCONCLUSIVE.
                var stream_response_3_sadt = sadtPktsAfterExitCloak.Find(x => SADC_CLOSE != null && x.iMsgInd > SADC_CLOSE.iMsgInd && x.msgType == MsgType.msg_type_stream_data);// SADT

                //TPR shall receive a CERTIFICATE sequence of SADT packets from the Rx;
                List<byte> s1 = GetTrimmedSADTBytes(allSadtsRec);

                ValidateStreamResponse1(stream_response_1, stream_response_1_sadt);

                // The response to the first sent ADT packet is looked up across all captured
                // messages, not just the post-exit list.
                ValidateStreamResponse2(stream_response_2, sadtSentBeforeOpen, QiPktData.qIMsgs);

                ValidateStreamResponse3(stream_response_3, stream_response_3_sadt);

                // s1 is built only from received ADT packets, and the list is passed as well so
                // the result mapping can span those packets.
                ValidateS1Length(CERTIFICATE, s1, allSadtsRec);
                // On an empty list, FirstOrDefault gives byte 0 and a null message, and both are
                // passed to the header check as they are.
                ObjComm.obj_MPPhelper.ValidateCertificateHeader(s1_HeaderResult, s1.FirstOrDefault(), allSadtsRec.FirstOrDefault());
            }
            catch (Exception expt)
            {
                // The exception is logged and not rethrown. Sub-results not reached keep whatever
                // state they had, and are still added in finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(expt));
            }
            finally
            {
                testobj.AddTest(stream_response_1);
                testobj.AddTest(stream_response_2);
                testobj.AddTest(stream_response_3);
                testobj.AddTest(CERTIFICATE);
                testobj.AddTest(s1_HeaderResult);
            }

            return (retVal);
        }
        /// <summary>
        /// For each packet with more than 3 bytes, this skips the first two bytes and drops the
        /// last one, then appends the rest. For example, an 8-byte packet adds its bytes at indexes
        /// 2 to 6, five bytes in all. Null packets and packets of 3 or fewer bytes add nothing.
        /// </summary>
        private List<byte> GetTrimmedSADTBytes(List<QIMsg> sadtPackets)
        {
            List<byte> trimmedBytes = new List<byte>();
            if (sadtPackets == null || sadtPackets.Count == 0)
                return trimmedBytes;
            foreach (var sadt in sadtPackets)
            {
                if (sadt?.PktByteList == null || !(sadt.PktByteList.Count > 3))
                    continue;

                trimmedBytes.AddRange(sadt.PktByteList.Skip(2).Take(sadt.PktByteList.Count - 3));
            }
            return trimmedBytes;
        }
        /// <summary>
        /// Marks every listed sub-result INCONCLUSIVE and gives them all the same description.
        /// </summary>
        private void UpdateIncnclusiveWithDescription(List<QITestResult> tests, string desc)
        {
            foreach (var test in tests)
            {
                test.UpdateTestResult(TestResult.INCONCLUSIVE);
                test.UpdateTestDesc(desc);
            }
        }
        /// <summary>
        /// A missing packet is INCONCLUSIVE. A stream data packet passes only when its decoded
        /// STREAM_DATA_HANDLE is 0; otherwise it fails.
        /// </summary>
        private void ValidateStreamResponse1(QITestResult testResult, QIMsg stream_response_1)
        {
            if (stream_response_1 == null)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("Response for stream_response_1 not found");
                return;
            }
            bool isvalid = stream_response_1.msgType == MsgType.msg_type_stream_data &&
                  stream_response_1.iMsgElements.GetMsgElement(MsgDecodedEnum.STREAM_DATA_HANDLE).DecodedVal == 0;
            if (isvalid)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_1, "Response for stream_response_1 is SDSR/accepted data packet");
            }
            else
            {
                testResult.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_1, "Response for stream_response_1 is not SDSR/accepted data packet");
            }
        }
        /// <summary>
        /// Two lookups can each end in INCONCLUSIVE: a missing sent ADT packet, or no SDSR response
        /// to it. A response that exists passes only if it is msg_type_ack_response.
        /// </summary>
        private void ValidateStreamResponse2(QITestResult testResult, QIMsg SADTsASK, List<QIMsg> allQiMsgs)
        {
            if (SADTsASK == null)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("Response for stream_response_2 not found");
                return;
            }
            var stream_response_2 = ObjComm.obj_MPPhelper.GetQImessageResponse(allQiMsgs, SADTsASK, MsgDecodedEnum.SDSR_VALUE); // ack packet
            if (stream_response_2 == null)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("Response for stream_response_2 not found");
                return;
            }
            bool isValid = stream_response_2.msgType == MsgType.msg_type_ack_response;
            if (isValid)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_2, "Response for stream_response_2 is ACK response pattern");
            }
            else
            {
                testResult.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_2, "Response for stream_response_2 is not ACK response pattern");
            }
        }
        /// <summary>
        /// Uses the same rule as ValidateStreamResponse1, applied to the packet after the close
        /// control.
        /// </summary>
        private void ValidateStreamResponse3(QITestResult testResult, QIMsg stream_response_3)
        {
            if (stream_response_3 == null)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("Response for stream_response_3 not found");
                return;
            }
            bool isvalid = stream_response_3.msgType == MsgType.msg_type_stream_data &&
                    stream_response_3.iMsgElements.GetMsgElement(MsgDecodedEnum.STREAM_DATA_HANDLE).DecodedVal == 0;
            if (isvalid)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_3, $"Response for stream_response_3 is SDSR/accepted data packet");
            }
            else
            {
                testResult.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, stream_response_3, "Response for stream_response_3 is not SDSR/accepted data packet");
            }
        }
        /// <summary>
        /// The s1 emptiness check comes before the packet check, so an empty s1 reports "not
        /// recorded" even when packets exist. Only exactly 17 bytes pass. For example, three 8-byte
        /// packets trim to 5 + 5 + 5 = 15 bytes and fail. The result mapping spans from the first
        /// packet's start to the last packet's stop.
        /// </summary>
        private void ValidateS1Length(QITestResult testResult, List<byte> s1, List<QIMsg> referenceMsg)
        {
            if (s1 == null || s1.Count == 0)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("s1 data not recorded");
                return;
            }
            if (referenceMsg == null || referenceMsg.Count == 0)
            {
                testResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                testResult.UpdateTestDesc("SADT packet not found in CERTIFICATE sequence");
                return;
            }
            if (s1.Count == 17)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, referenceMsg.FirstOrDefault().GlobalPktIndex, referenceMsg.FirstOrDefault().dStartTime, referenceMsg.LastOrDefault().dStopTime, "s1 consists of 17 bytes");
            }
            else
            {
                testResult.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult, referenceMsg.FirstOrDefault().GlobalPktIndex, referenceMsg.FirstOrDefault().dStartTime, referenceMsg.LastOrDefault().dStopTime, "s1 does not consist of 17 bytes");
            }
        }
    }
}
