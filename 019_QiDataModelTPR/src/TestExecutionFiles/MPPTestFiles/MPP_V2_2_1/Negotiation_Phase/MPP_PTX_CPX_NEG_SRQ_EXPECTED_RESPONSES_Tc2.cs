/*
 * Checks how the PTx DUT answers three ProprietaryXceCommandMessage requests captured in the
 * negotiation phase. ExecuteTestcase follows the same start, capture and stop pattern as the other
 * cases, using power-on and coil-placement prompts, and stores one QIvalidationhelper for
 * ValidateTest. For each request, TR1ValidateACKresponse finds the 360kHz negotiation phase and
 * the last matching request in the capture. ValidateSRQpackets then finds the reply to that
 * request and compares its type with the expected one. The three sub-results are passed together
 * to UpdateMainTestRes in a finally block, so all of them are reported even if a check throws.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    /// <summary>
    /// Class responsible for execution and validation of test cases MPP_PTX_CPX_NEG_SRQ_EXPECTED_RESPONSES_TC2
    /// </summary>
    public class MPP_PTX_CPX_NEG_SRQ_EXPECTED_RESPONSES_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Method to execute test
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isdisposeRequired = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Cpx;
                ObjComm.startTestCase_MPP_25W(14, coilType, MPP_TestCase_Phase_25W.QiDefault, true, true, null, 0, 0, false, true, -1, false);
                // The power-on and coil-placement prompts run before waitforvalidMsgs, which then
                // collects the messages that follow.
                ObjComm._25wCTSPowerOnPTX_Popup();
                ObjComm._25wCTSPlaceCoilPTX_Popup(coilType);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                var stabilityMessage = ObjComm.Getupdatedmsgs();
                // One helper per run; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(stabilityMessage, ComplianceSubtestEnum.Default, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return isdisposeRequired;
        }

        /// <summary>
        /// Method to validate test
        /// </summary>
        public override bool ValidateTest()
        {
            bool isValid = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QiFail);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return isValid;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsDisposeRequired = false;
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT responds with FSK ACK for SRQ/xceMethod[ Control error calculation method = 2 ] data packet", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT responds with FSK ACK for SRQ/xceGain[ G_TARGET = default value ] data packet", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTxDUT responds with FSK NAK for SRQ/xceGain[ G_TARGET = 0] data packet", 3);
            QIMsg ReqSRQpacket = null;
            QIMsg ReqSRQpacket2 = null;
            QIMsg ReqSRQpacket3 = null;

            try
            {
                // The first request is identified by XceField 0xA1 together with
                // ControlErrorCalculationMethod 2, and it is expected to get
                // AcknowledgeSignalStrengthPacket.
                TR1ValidateACKresponse(QiPktData, ref ReqSRQpacket, itest1, 0xA1, MsgDecodedEnum.ControlErrorCalculationMethod, 2, MsgType.AcknowledgeSignalStrengthPacket, "SRQ/xceMethod");
                // The same XceField 0xA9 is used twice and told apart only by GainTarget: 0.5
                // expects AcknowledgeSignalStrengthPacket, and 0 on the next line expects
                // AcknowledgeInvalidChecksum.
                TR1ValidateACKresponse(QiPktData, ref ReqSRQpacket2, itest2, 0xA9, MsgDecodedEnum.GainTarget, 0.5, MsgType.AcknowledgeSignalStrengthPacket, "SRQ/xceGain");
                TR1ValidateACKresponse(QiPktData, ref ReqSRQpacket3, itest3, 0xA9, MsgDecodedEnum.GainTarget, 0, MsgType.AcknowledgeInvalidChecksum, "SRQ/xceGain");

            }
            catch (Exception ex)
            {
                // The full exception text is logged, and any check after the one that threw is
                // skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex?.ToString());
            }
            finally
            {
                // All three sub-results are handed over in one list, whether or not every check
                // ran.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
            }

            // This is never set, so the method returns false.
            return IsDisposeRequired;
        }
        /// <summary>
        /// This runs three steps in order (phase lookup, request lookup, response check), and the
        /// first two end early with QiFail and a description. The found request is written back
        /// through ref; if the phase lookup fails, the caller's variable is left unchanged.
        /// </summary>
        private void TR1ValidateACKresponse(QIvalidationhelper QiPktData, ref QIMsg ReqSRQpacket, QITestResult itest1, double ExpectedRequestFieldVal, MsgDecodedEnum ExpectedParameterEnum, double ExpectedParameterval, MsgType ExpectedresponseType, string SrqPacketString)
        {

            // The phase is looked up again on every call, and the request search below is not
            // limited to it.
            QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
            if (qIPhaseControl == null)
            {
                itest1.UpdateTestResult(TestResult.QiFail);
                itest1.UpdateTestDesc("TPR unable to find 360kHz Negotiation phase sequence");
                return;
            }

            // The request is searched in the whole capture (QiPktData.qIMsgs), while the reply is
            // searched only in the negotiation-phase messages.
            ReqSRQpacket = GetReqSRQdataPacket(QiPktData, ExpectedRequestFieldVal, ExpectedParameterEnum, ExpectedParameterval);
            if (ReqSRQpacket == null)
            {
                itest1.UpdateTestResult(TestResult.QiFail);
                itest1.UpdateTestDesc($"TPR could not capture {SrqPacketString} data packet");
                return;
            }

            ValidateSRQpackets(qIPhaseControl.qIMsgs, ReqSRQpacket, itest1, ExpectedresponseType, SrqPacketString);
        }
        private QIMsg GetReqSRQdataPacket(QIvalidationhelper QiPktData, double ExpectedRequestFieldVal, MsgDecodedEnum ExpectedParamterEnum, double ExpectedParamterval)
        {
            // FindLast keeps the latest match. For example, if two 0xA9 requests with GainTarget 0
            // were captured, only the later one is checked. The decoded values must equal the
            // expected doubles exactly.
            QIMsg qIMsg = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.ProprietaryXceCommandMessage && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XceField).DecodedVal == ExpectedRequestFieldVal &&
                                                  x.iMsgElements.GetMsgElement(ExpectedParamterEnum).DecodedVal == ExpectedParamterval);
            return qIMsg;
        }
        private void ValidateSRQpackets(List<QIMsg> NegPhaseMsgs, QIMsg ReqSRQpacket, QITestResult itest, MsgType ExpectedresponseType, string SrqPacketString)
        {
            // The reply is paired with the request through the CheckSumVerification element within
            // the negotiation-phase messages.
            QIMsg SRQresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhaseMsgs, ReqSRQpacket, MsgDecodedEnum.CheckSumVerification);

            if (SRQresponse != null)
            {
                // A reply of the wrong type gives FAIL, and a missing reply gives QiFail. For
                // example, AcknowledgeInvalidChecksum sent to the 0xA1 request yields FAIL, with a
                // description naming both types.
                if (SRQresponse.msgType == ExpectedresponseType)
                {
                    itest.UpdateTestResult(TestResult.QI_PASS);
                }
                else itest.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, SRQresponse, $"PTxDUT responded with {SRQresponse.msgType.ToString()} to {SrqPacketString} data packet, Expected response : {ExpectedresponseType.ToString()}");

            }
            else
            {
                itest.UpdateTestResult(TestResult.QiFail);
                // When there is no reply, the result is mapped to the request packet itself.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ReqSRQpacket, $"PTxDUT did not respond to {SrqPacketString} data packet");
            }
        }
    }
}
