/*
 * Runs one compliance test case against a device under test: it drives a charging session through
 * the tester, captures the messages exchanged, and then checks that each "get request" seen in the
 * capture was answered. ExecuteTestcase starts the tester service, and only when the case is
 * selected does it start an MPP session, prompt two placements, wait for messages and store the
 * capture as one QIvalidationhelper. It stops the service whether or not the case was selected.
 * ValidateTest then hands the first stored helper to ValidateSubtest, which finds three phases in
 * turn, each anchored on the index of the phase found before it. For each request parameter value
 * it adds a NotAvailable, FAIL or response-mapped result to the test's result object, so
 * ValidateTest must run only after ExecuteTestcase has stored a capture.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Other_MPP_Test
{
    public class TD_1_14_2_MPP_PTX_CPX_MISC_GET_RESPONSE_TIME : iTestCase
    {
        /// <summary>
        /// Tester communication object shared by both the execute and validate steps; the
        /// constructor fills it from the static factory, and the ObjComm property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Stays null until a caller assigns testCase; ExecuteTestcase and ValidateTest both
        /// dereference it, so it must be set before either runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures produced by ExecuteTestcase, one per selected run; ValidateTest reads only
        /// element 0.
        /// </summary>
        private List<QiDataModelTPR.QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Creating the list here lets ExecuteTestcase call Add without a null check, and the comm
        /// object comes from GetTesterCommCfgObject rather than from a new instance.
        /// </summary>
        public TD_1_14_2_MPP_PTX_CPX_MISC_GET_RESPONSE_TIME()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Returns false in every path; pass and fail outcomes are recorded later by
        /// ValidateSubtest on testCase.TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool breturn = false;
            // The service starts before the selection check, so the Stop_Service call at the end
            // always pairs with this start, including when the case is skipped.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected no helper is added, and a later ValidateTest call
            // would then index an empty list and throw ArgumentOutOfRangeException, because
            // ValidateTest has no try block.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is reused for the second placement and for the stored
                // helper, so changing it here changes all three.
                CoilType chargingCoil = AppFrameWork.CoilType.PWMCoilType_145k_CharingCoil;
                // Four bytes passed unchanged to startTestCase_MPP as its power list argument.
                List<byte> SPPpower = new List<byte> { 0x28, 0x05, 0x28, 0x06 };
                // Starts the MPP session using the 128 clock phase setting, with the coil and
                // power list declared above.
                ObjComm.startTestCase_MPP(0x02, chargingCoil, AppFrameWork.MPP_TestCase_Phase.CLK_128_In_Use, true, true, SPPpower);

                // The two placement prompts run in this order; the first one passes the power-loss
                // variant of the coil type, and the second one passes the charging coil itself.
                ObjComm.Pol_UserInteractions(TestAction.PLACE_UP_NRTH, CoilType.PWMCoilType_145k_CharingCoil_Powerloss, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_UP_CNTR, chargingCoil, true, true);

                // Waits for messages, starting from the tester's current update count, so that
                // only messages received after the placements count toward the capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Snapshots the updated messages together with the default subtest value and the
                // charging coil; this is the capture that ValidateTest later reads as element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), chargingCoil));


            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return breturn;
        }
        /// <summary>
        /// Like ExecuteTestcase, returns false whatever happens; results are written through
        /// ValidateSubtest instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool breturn = false;
            // Only the first helper is checked, so any later captures in the list are ignored.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return breturn;
        }

        /// <summary>
        /// Each request parameter value gets its own QITestResult whose number does not match that
        /// value. For example, ser2 (number 2) covers value 0, ser4 (number 4) covers value 3, and
        /// ser9 (number 9) covers value 5. ser1 is added only when one of the three phase searches
        /// fails, and the method returns false in every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool breturn = false;
            QITestResult ser1 = new QITestResult("TD_1_14_2 : Verify power transfer phase", 1);
            QITestResult ser2 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_0", 2);
            QITestResult ser3 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_2", 3);
            QITestResult ser4 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_3", 4);
            QITestResult ser5 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_4", 5);

            QITestResult ser6 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_7", 6);
            QITestResult ser7 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_8", 7);
            QITestResult ser8 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_9", 8);

            QITestResult ser9 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_5", 9);
            QITestResult ser10 = new QITestResult("TD_1_14_2 : Verify tResponse for Get_Request_6", 10);

            try
            {
                // First anchor: the 128 kHz clock sequence phase tracked by the power message
                // type. If it is missing, none of the per-request results are produced and only
                // ser1 is added.
                QIPhaseControl ccom = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, phase: Phase_Type.MPP_145k_CLK_128KHzSeq, trackType: DuTCommand.Message, expMsg: MsgType.MPP_SPP_TELEM_FOD_CLBR_POWER);
                if (ccom != null)
                {
                    // Passing ccom.index as trackipType ties this search to the phase just found.
                    // The request lookups below then search only within this phase's messages.
                    QIPhaseControl rbstCom = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, phase: Phase_Type.MPP_145k_ClkImgMatchSeq, trackipType: ccom.index, trackType: DuTCommand.Message, expMsg: MsgType.MPP_SPP_TELEM_PTX_NEG_MSG);
                    if (rbstCom != null)
                    {
                        // The trailing argument is the request parameter value: seven values (0,
                        // 2, 3, 4, 7, 8 and 9) are looked up in this phase, while 5 and 6 are
                        // looked up later in the power transfer phase.
                        QIMsg msg0 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 0);
                        QIMsg msg2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 2);
                        QIMsg msg3 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 3);
                        QIMsg msg4 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 4);
                        QIMsg msg7 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 7);
                        QIMsg msg8 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 8);
                        QIMsg msg9 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(rbstCom.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 9);
                        //validate request received 
                        if (msg0 != null)
                        {
                            // Looks up the reply to msg0 within the same phase's message list,
                            // passing ACK_NEG as the decoded kind.
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg0, MsgDecodedEnum.ACK_NEG);
                            // For value 0, a reply only counts if its type is
                            // MPP_SPP_TELEM_PTX_CPX_MSG; a reply of any other type falls to the
                            // FAIL branch.
                            if (PTXCPX != null && PTXCPX.msgType == MsgType.MPP_SPP_TELEM_PTX_CPX_MSG)
                            {
                                // The timing verdict is applied to ser2 first, and the response is
                                // mapped afterwards with its formatted start time in the
                                // description.
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser2, msg0, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser2, PTXCPX, "Reponse message found for Get Request with parameter value 0 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser2);
                            }
                            else
                            {
                                // With no valid reply there is no response to map, so the request
                                // msg0 itself is mapped to anchor the failure in the log.
                                ser2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser2, msg0, "Response message for Get Request with parameter value 0 was not found");
                                testobj.AddTest(ser2);
                            }
                        }
                        else
                        {
                            // NotAvailable rather than FAIL: a missing request points to the test
                            // setup, not to a device that failed to answer.
                            ser2.UpdateTestResult(TestResult.NotAvailable);
                            ser2.UpdateTestDesc("Get Request with parameter value 0 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser2);
                        }

                        if (msg2 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg2, MsgDecodedEnum.ACK_NEG);
                            // For value 2, the reply must be of type MPP_PTX_CLIENT_REQ.
                            if (PTXCPX != null && PTXCPX.msgType == MsgType.MPP_PTX_CLIENT_REQ)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser3, msg2, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser3, PTXCPX, "Reponse message found for Get Request with parameter value 2 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser3);
                            }
                            else
                            {
                                ser3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser3, msg2, "Response message for Get Request with parameter value 2 was not found");
                                testobj.AddTest(ser3);
                            }
                        }
                        else
                        {
                            ser3.UpdateTestResult(TestResult.NotAvailable);
                            ser3.UpdateTestDesc("Get Request with parameter value 2 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser3);
                        }
                        if (msg3 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg3, MsgDecodedEnum.ACK_NEG);
                            // For value 3, any reply type is accepted; only its presence is
                            // checked before the timing verification.
                            if (PTXCPX != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser4, msg3, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser4, PTXCPX, "Reponse message found for Get Request with parameter value 3 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser4);
                            }
                            else
                            {
                                ser4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser4, msg3, "Response message for Get Request with parameter value 3 was not found");
                                testobj.AddTest(ser4);
                            }
                        }
                        else
                        {
                            ser4.UpdateTestResult(TestResult.NotAvailable);
                            ser4.UpdateTestDesc("Get Request with parameter value 3 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser4);
                        }
                        if (msg4 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg4, MsgDecodedEnum.ACK_NEG);
                            // For value 4, the reply must be a status message type.
                            if (PTXCPX != null && PTXCPX.msgType == MsgType.MPP_SPP_TELEM_PTX_STATUS_MSG)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser5, msg4, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser5, PTXCPX, "Reponse message found for Get Request with parameter value 4 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser5);
                            }
                            else
                            {
                                ser5.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser5, msg4, "Response message for Get Request with parameter value 4 was not found");
                                testobj.AddTest(ser5);
                            }
                        }
                        else
                        {
                            ser5.UpdateTestResult(TestResult.NotAvailable);
                            ser5.UpdateTestDesc("Get Request with parameter value 4 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser5);
                        }
                        if (msg7 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg7, MsgDecodedEnum.ACK_NEG);
                            // For value 7, the reply must be of the additional signal quality
                            // factors type.
                            if (PTXCPX != null && PTXCPX.msgType == MsgType.MPP_SPP_TELEM_PTX_CPX_ADTNL_SGNL_QLTY_FCTRS)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser6, msg7, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser6, PTXCPX, "Reponse message found for Get Request with parameter value 7 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser6);
                            }
                            else
                            {
                                ser6.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser6, msg7, "Response message for Get Request with parameter value 7 was not found");
                                testobj.AddTest(ser6);
                            }
                        }
                        else
                        {
                            ser6.UpdateTestResult(TestResult.NotAvailable);
                            ser6.UpdateTestDesc("Get Request with parameter value 7 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser6);
                        }
                        if (msg8 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg8, MsgDecodedEnum.ACK_NEG);
                            // For value 8, as for value 3, any reply type is accepted.
                            if (PTXCPX != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser7, msg8, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser7, PTXCPX, "Reponse message found for Get Request with parameter value 8 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser7);
                            }
                            else
                            {
                                ser7.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser7, msg8, "Response message for Get Request with parameter value 8 was not found");
                                testobj.AddTest(ser7);
                            }
                        }
                        else
                        {
                            ser7.UpdateTestResult(TestResult.NotAvailable);
                            ser7.UpdateTestDesc("Get Request with parameter value 8 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser7);
                        }
                        if (msg9 != null)
                        {
                            QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(rbstCom.qIMsgs, msg9, MsgDecodedEnum.ACK_NEG);
                            // For value 9, too, any reply type is accepted.
                            if (PTXCPX != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(rbstCom.qIMsgs, ser8, msg9, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser8, PTXCPX, "Reponse message found for Get Request with parameter value 9 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                testobj.AddTest(ser8);
                            }
                            else
                            {
                                ser8.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser8, msg9, "Response message for Get Request with parameter value 9 was not found");
                                testobj.AddTest(ser8);
                            }
                        }
                        else
                        {
                            ser8.UpdateTestResult(TestResult.NotAvailable);
                            ser8.UpdateTestDesc("Get Request with parameter value 9 was not found in protocol sequence, Verify setup and rerun");
                            testobj.AddTest(ser8);
                        }
                        // Third search: anchored at rbstCom.index, it goes back to the 128 kHz
                        // clock sequence and expects the power transfer message. The results for
                        // values 0 to 9 above are already added, whether or not this phase exists.
                        QIPhaseControl poll = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, phase: Phase_Type.MPP_145k_CLK_128KHzSeq, trackipType: rbstCom.index, trackType: DuTCommand.Message, expMsg: MsgType.MPP_POWER_TRANSFER_MSG);
                        if (poll != null)
                        {
                            // Values 5 and 6 are searched only within the power transfer phase's
                            // messages, so requests sent during negotiation do not satisfy them.
                            QIMsg msg5 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(poll.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 5);
                            QIMsg msg6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(poll.qIMsgs, MsgType.PP_PTX_CPX_MISC_GET_REQ, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, 6);
                            if (msg5 != null)
                            {
                                QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(poll.qIMsgs, msg5, MsgDecodedEnum.ACK_NEG);
                                // For value 5, any reply type is accepted.
                                if (PTXCPX != null)
                                {
                                    ObjComm.obj_MPPhelper.Verify_tResponse(poll.qIMsgs, ser9, msg5, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser9, PTXCPX, "Reponse message found for Get Request with parameter value 5 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                    testobj.AddTest(ser9);
                                }
                                else
                                {
                                    ser9.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser9, msg5, "Response message for Get Request with parameter value 5 was not found");
                                    testobj.AddTest(ser9);
                                }
                            }
                            else
                            {
                                ser9.UpdateTestResult(TestResult.NotAvailable);
                                ser9.UpdateTestDesc("Get Request with parameter value 5 was not found in protocol sequence, Verify setup and rerun");
                                testobj.AddTest(ser9);
                            }
                            if (msg6 != null)
                            {
                                QIMsg PTXCPX = ObjComm.obj_MPPhelper.GetQImessageResponse(poll.qIMsgs, msg6, MsgDecodedEnum.ACK_NEG);
                                // For value 6, any reply type is accepted.
                                if (PTXCPX != null)
                                {
                                    ObjComm.obj_MPPhelper.Verify_tResponse(poll.qIMsgs, ser10, msg6, MsgDecodedEnum.PTX_CPX_MISC_GET_REQ, true);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser10, PTXCPX, "Reponse message found for Get Request with parameter value 6 at " + StaticHelpers.FormatTime(PTXCPX.dStartTime));
                                    testobj.AddTest(ser10);
                                }
                                else
                                {
                                    ser10.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ser10, msg6, "Response message for Get Request with parameter value 6 was not found");
                                    testobj.AddTest(ser10);
                                }
                            }
                            else
                            {
                                ser10.UpdateTestResult(TestResult.NotAvailable);
                                ser10.UpdateTestDesc("Get Request with parameter value 6 was not found in protocol sequence, Verify setup and rerun");
                                testobj.AddTest(ser10);
                            }
                        }
                        else
                        {
                            // Reached when the power transfer phase is missing: ser1 is added, and
                            // ser9 and ser10 are never added.
                            ser1.UpdateTestResult(TestResult.NotAvailable);
                            ser1.UpdateTestDesc("360KHz sequence power transfer phase was not found, Verify setup and rerun");
                            testobj.AddTest(ser1);
                        }

                    }
                    else
                    {
                        // Reached when the negotiation phase is missing: ser1 is added, and none
                        // of ser2 to ser10 are added.
                        ser1.UpdateTestResult(TestResult.NotAvailable);
                        ser1.UpdateTestDesc("360KHz sequence Neg phase was not found, Verify setup and rerun");
                        testobj.AddTest(ser1);
                    }
                }
                else
                {
                    ser1.UpdateTestResult(TestResult.NotAvailable);
                    // Reached when the first 128 kHz phase is missing, which is the outermost
                    // failure; ser1 is the only result added.
                    ser1.UpdateTestDesc("128KHz Power transfer phase was not found, Verify setup and rerun");
                    testobj.AddTest(ser1);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged with the test id and not rethrown, so any results added
                // before the failure stay on testobj, and the caller still gets false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + exp);
            }
            return breturn;
        }
    }
}
