/*
 * Runs one MPP negotiation-phase compliance check in two stages. ExecuteTestcase drives a capture
 * with the L5_Ref coil and stores the captured messages in qIvalidationhelpers. ValidateTest then
 * passes the first capture to ValidateSubTest, which walks the messages in protocol order:
 * identification phase and signal strength, the negotiation configuration packet and its response,
 * a second negotiation phase holding Get[Error Status] and SRQ/en, and finally detach or power
 * removal for T_terminate. ExecuteTestcase must run first, because ValidateTest reads only what it
 * stored. Every missing step is recorded as CouldNotCapture with a description instead of FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_ERROR_STATUS_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// No setup is needed before execution, so this override does nothing.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Returns true unconditionally, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool _ret = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223); // Starting Winradio Service 
            // When the test is not selected nothing is captured, qIvalidationhelpers stays empty,
            // and ValidateTest then reports CouldNotCapture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is used for the MPP start, for the Set interaction and for
                // tagging the stored capture, so all three stay consistent.
                CoilType L_CoilType = CoilType.L5_Ref;
                // The capture is started in the negotiation phase with Signal_Strength as the
                // message type, and the sub-test id is derived from this test case's enum.
                ObjComm.startTestCase_MPP((int)MsgType.Signal_Strength, L_CoilType, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The user interactions run in sequence: first the L1 coil is placed, then the
                // coil is set to L_CoilType.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.L1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Set, L_CoilType, true, true);
                // Waits for captured messages, using the current update count, before they are
                // collected on the next line; the numeric arguments are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is stored as subtest Sixth with its coil type; ValidateTest uses
                // only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Sixth, L_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);// Ending Winradio Service

            // Returns false on every path; the test outcome is carried on
            // testCase.TestResultObject rather than in the return value.
            return _ret;
        }
        public override bool ValidateTest()
        {
            bool _ret = false;
            // ValidateSubTest adds its sub-results to TestResultObject first, and the object's own
            // resulting TestResult is then written back through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example because the test was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.CouldNotCapture);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return _ret;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool _ret = false;
            // Five sub-results are created, numbered 2 to 6 by the second constructor argument;
            // which of them get added depends on how far the message chain is found.
            QITestResult _test_Phase_type, _test_CFG_packet, _test_GetErrorStatus, _test__SRQ_en_Response, _test_T_terminate;
            QIPhaseControl QI_IDPhase;
            QIMsg SigStrength;
            QIPhaseControl QI_NegKoKgPhase;
            QIMsg RC_KoKg;
            try
            {
                _test_Phase_type = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify identification phase", 2);
                _test_CFG_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response after CFG packet", 3);
                _test_GetErrorStatus = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET[Error Status] response", 4);
                _test__SRQ_en_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en packet", 5);
                // The T_terminate label takes its text from the enum description of
                // MeasurmentType.tterminate.
                _test_T_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify " + EnumHelper.GetEnumDescription(MeasurmentType.tterminate, true), 6);

                // Searches the captured phases from index 0 for an identification and
                // configuration phase that contains a Signal_Strength message.
                QI_IDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Signal_Strength);

                if (QI_IDPhase != null)
                {
                    // Takes a Signal_Strength packet from that phase, using occurrence argument 1.
                    SigStrength = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(QI_IDPhase, MsgType.Signal_Strength, 1);
                    if (SigStrength != null)
                    {
                        // The negotiation phase is also searched from index 0, keyed on an MPP
                        // configuration packet.
                        QI_NegKoKgPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MPP_ConfigurationPacket);
                        if (QI_NegKoKgPhase != null)
                        {
                            // Within that negotiation phase, takes the Configuration message that
                            // starts the exchange being checked.
                            RC_KoKg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(QI_NegKoKgPhase, MsgType.Configuration, 1);
                            if (RC_KoKg != null)
                            {
                                /*****************   Response for T1 start time **********************************/
                                QIMsg KoKg_response;
                                // Looks up the reply to the configuration packet by the ValueA
                                // element.
                                KoKg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(QI_NegKoKgPhase.qIMsgs, RC_KoKg, MsgDecodedEnum.ValueA);
                                if (KoKg_response != null)
                                {
                                    // Passes when R1 is ACK, MPP_TestResponse or
                                    // RenegotiationResponse; any other reply type, such as a NAK,
                                    // gives FAIL.
                                    _test_CFG_packet.UpdateTestResult((((KoKg_response.msgType == MsgType.ACK || KoKg_response.msgType == MsgType.MPP_TestResponse) || KoKg_response.msgType == MsgType.RenegotiationResponse)) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_test_CFG_packet, KoKg_response,
                                       $"{KoKg_response.msgType} response (R1) for configuration packet at {StaticHelpers.FormatTime(KoKg_response.dStartTime, Units.MILLI)}, Expected response: {MsgType.ACK} or MPP or ACK.");
                                    // The CFG result is added whenever a response was found,
                                    // whether it passed or failed.
                                    testobj.AddTest(_test_CFG_packet, true);
                                    /****************** Identification Request start time ****************************/
                                    if (KoKg_response.msgType == MsgType.ACK)
                                    {
                                        // Only reached when R1 is ACK; for the other two passing
                                        // reply types none of the later sub-results are added. The
                                        // search starts at the configuration phase's index so that
                                        // the phase found follows it.
                                        QIPhaseControl QI_NegPhase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation2, QI_NegKoKgPhase.index, 0, MsgType.MPP_GetRequest);
                                        if (QI_NegPhase2 != null)
                                        {
                                            // Selects the GET request whose decoded p4_Length
                                            // equals 9 as the Get[Error Status] request.
                                            QIMsg QI_GetErrorStatus_prequest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QI_NegPhase2.qIMsgs, MsgType.MPP_GetRequest, MsgDecodedEnum.p4_Length, 9);
                                            if (QI_GetErrorStatus_prequest != null)
                                            {
                                                // Its reply is matched by the p4_Data element.
                                                QIMsg Getpktresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QI_NegPhase2.qIMsgs, QI_GetErrorStatus_prequest, MsgDecodedEnum.p4_Data);
                                                // A reply of any type other than NegotiationResponse
                                                // is treated as missing (CouldNotCapture), not as a
                                                // FAIL.
                                                if (Getpktresponse != null && Getpktresponse.msgType == MsgType.NegotiationResponse)
                                                {
                                                    double packetvalue = Getpktresponse.iMsgElements.GetMsgElement(MsgDecodedEnum.p4_Data).DecodedVal;
                                                    // The decoded value is truncated to int before it is
                                                    // compared; for example, 1.0 passes, while 0 or 2
                                                    // fails.
                                                    if ((int)packetvalue == 1)
                                                    {
                                                        _test_GetErrorStatus.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_test_GetErrorStatus, Getpktresponse,
                                                            $"{Getpktresponse.msgType} response (E1) for Get[Error Status] at {StaticHelpers.FormatTime(Getpktresponse.dStartTime, Units.MILLI)}.");
                                                    }
                                                    else
                                                    {
                                                        _test_GetErrorStatus.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_test_GetErrorStatus, Getpktresponse,
                                                                       $"{Getpktresponse.msgType} response (E1) for Get[Error Status] value not set to 1 at {StaticHelpers.FormatTime(Getpktresponse.dStartTime, Units.MILLI)}.");
                                                    }
                                                }
                                                else
                                                {
                                                    _test_GetErrorStatus.UpdateTestDesc("Expected response (E1) " + MsgType.NegotiationResponse + " for Get[Error Status] was not found. Verify setup and rerun.", -1);
                                                    _test_GetErrorStatus.UpdateTestResult(TestResult.CouldNotCapture);
                                                }
                                            }
                                            else
                                            {
                                                _test_GetErrorStatus.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.", -1);
                                                _test_GetErrorStatus.UpdateTestResult(TestResult.CouldNotCapture);
                                            }
                                            // Added exactly once, whether the request or reply was
                                            // found or not.
                                            testobj.AddTest(_test_GetErrorStatus, true);

                                            // Takes the first RenegotiationRequest whose decoded
                                            // p3_Length is 0 as the SRQ/en packet.
                                            QIMsg QI_SRQ_en_prequest = QI_NegPhase2.qIMsgs.Find(x => x.msgType == MsgType.RenegotiationRequest && x.iMsgElements.GetMsgElement(MsgDecodedEnum.p3_Length).DecodedVal == 0);
                                            if (QI_SRQ_en_prequest != null)
                                            {
                                                QIMsg SRQ_en_response = ObjComm.obj_MPPhelper.GetQImessageResponse(QI_NegPhase2.qIMsgs, QI_SRQ_en_prequest, MsgDecodedEnum.ValueA);
                                                if (SRQ_en_response != null)
                                                {

                                                    // Only an ACK reply (R2) to SRQ/en passes.
                                                    _test__SRQ_en_Response.UpdateTestResult(SRQ_en_response.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_test__SRQ_en_Response, SRQ_en_response,
                                                        $"{SRQ_en_response.msgType} response (R2) for SRQ/en packet was found at {StaticHelpers.FormatTime(SRQ_en_response.dStartTime, Units.MILLI)}, expected response: {MsgType.ACK}.");

                                                    // The detach phase is searched from the second
                                                    // negotiation phase's index onward, keyed on a
                                                    // voltage drop trigger packet.
                                                    QIPhaseControl QI_Neg_end_packet = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, QI_NegPhase2.index, 0, MsgType.VoltageDropTriggerPacket);
                                                    // Takes the first PowerRemoval assertion whose
                                                    // message index lies after the SRQ/en response.
                                                    AssersionMsg QI_Power_terminated = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PowerRemoval && x.iMsgInd > SRQ_en_response.iMsgInd);

                                                    if (QI_Neg_end_packet != null)
                                                    {
                                                        QIMsg QI_End_packet = QI_Neg_end_packet.qIMsgs.Find(x => x.msgType == MsgType.VoltageDropTriggerPacket);
                                                        // Logs coil channel data over the start and stop
                                                        // times of the end packet.
                                                        ObjComm.obj_MPPhelper.LogCoilChnlData(QI_End_packet.dStartTime, QI_End_packet.dStopTime, "");
                                                        // T_terminate is measured only when SRQ/en passed;
                                                        // otherwise only the SRQ/en result is added.
                                                        if (_test__SRQ_en_Response.TestResult == TestResult.PASS)
                                                        {
                                                            if (QI_Power_terminated != null)
                                                            {
                                                                // A power removal assertion is preferred as the end
                                                                // point for T_terminate, measured from the SRQ/en
                                                                // response.
                                                                ObjComm.obj_MPPhelper.GetT_terminate(_test_T_terminate, QI_Power_terminated, SRQ_en_response, testCase.m_MeasurementObj, true);
                                                                testobj.AddTest(_test_T_terminate, true);
                                                            }
                                                            else if (QI_End_packet != null)
                                                            {
                                                                // Without a power removal assertion, the voltage
                                                                // drop trigger packet serves as the end point
                                                                // instead.
                                                                ObjComm.obj_MPPhelper.GetT_terminate(_test_T_terminate, QI_End_packet, SRQ_en_response, testCase.m_MeasurementObj, true);
                                                                testobj.AddTest(_test_T_terminate, true);
                                                            }
                                                            else
                                                            {
                                                                _test_T_terminate.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.", -1);
                                                                _test_T_terminate.UpdateTestResult(TestResult.CouldNotCapture);
                                                                testobj.AddTest(_test_T_terminate, true);
                                                            }
                                                        }
                                                        // On this path the SRQ/en result is added after any
                                                        // T_terminate result.
                                                        testobj.AddTest(_test__SRQ_en_Response, true);
                                                    }
                                                    else
                                                    {
                                                        // If the detach phase is missing, T_terminate is
                                                        // reported first and the SRQ/en result after it.
                                                        _test_T_terminate.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.", -1);
                                                        _test_T_terminate.UpdateTestResult(TestResult.CouldNotCapture);
                                                        testobj.AddTest(_test_T_terminate, true);
                                                        testobj.AddTest(_test__SRQ_en_Response, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // SRQ/en was sent but no reply R2 was matched, so
                                                    // only the SRQ/en result is recorded.
                                                    _test__SRQ_en_Response.UpdateTestDesc("Response (R2) for SRQ/en packet was not found. Verify setup and rerun.", -1);
                                                    _test__SRQ_en_Response.UpdateTestResult(TestResult.CouldNotCapture);
                                                    testobj.AddTest(_test__SRQ_en_Response, true);
                                                }
                                            }
                                            else
                                            {
                                                // No RenegotiationRequest with p3_Length 0 was found
                                                // in the second negotiation phase.
                                                _test__SRQ_en_Response.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.", -1);
                                                _test__SRQ_en_Response.UpdateTestResult(TestResult.CouldNotCapture);
                                                testobj.AddTest(_test__SRQ_en_Response, true);
                                            }
                                        }
                                        else
                                        {
                                            // A missing second negotiation phase is reported on
                                            // the Get[Error Status] result, and SRQ/en is not
                                            // reported at all.
                                            _test_GetErrorStatus.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.", -1);
                                            _test_GetErrorStatus.UpdateTestResult(TestResult.CouldNotCapture);
                                            testobj.AddTest(_test_GetErrorStatus, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // The configuration packet exists but no reply to it was
                                    // matched.
                                    _test_CFG_packet.UpdateTestDesc("Response (R1) for configuration packet was not found. Verify setup and rerun.", -1);
                                    _test_CFG_packet.UpdateTestResult(TestResult.CouldNotCapture);
                                    testobj.AddTest(_test_CFG_packet, true);
                                }
                            }
                            else
                            {
                                _test_CFG_packet.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.", -1);
                                _test_CFG_packet.UpdateTestResult(TestResult.CouldNotCapture);
                                testobj.AddTest(_test_CFG_packet, true);
                            }
                        }
                        else
                        {
                            // A missing negotiation phase is recorded on the CFG result.
                            _test_CFG_packet.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.", -1);
                            _test_CFG_packet.UpdateTestResult(TestResult.CouldNotCapture);
                            testobj.AddTest(_test_CFG_packet, true);
                        }
                    }
                    else
                    {
                        // The phase-type result is added only on these two identification failure
                        // paths and never on success.
                        _test_Phase_type.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.", -1);
                        _test_Phase_type.UpdateTestResult(TestResult.CouldNotCapture);
                        testobj.AddTest(_test_Phase_type, true);
                    }
                }
                else
                {
                    _test_Phase_type.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.", -1);
                    _test_Phase_type.UpdateTestResult(TestResult.CouldNotCapture);
                    testobj.AddTest(_test_Phase_type, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so any sub-results added before the
                // failure remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            // Always false; callers read the results from testobj.
            return _ret;
        }
    }
}
