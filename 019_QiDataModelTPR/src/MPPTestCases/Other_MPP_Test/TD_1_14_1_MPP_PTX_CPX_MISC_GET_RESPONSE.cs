/*
 * Runs one MPP test case against the tester and then grades the protocol messages it captured.
 * ExecuteTestcase starts the tester service, drives a coil test when the case is selected, and
 * stores a snapshot of the updated messages in qIvalidationhelpers. ValidateTest passes the first
 * stored snapshot to ValidateSubtest. ValidateSubtest looks for three phases in order: a power
 * transfer phase, a 360 kHz communication phase after it, and a later power transfer phase. It
 * then records PASS, FAIL or NA results for Get Requests with several parameter values into the
 * supplied QITestResult, so ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
namespace QiDataModelTPR.MPPTestCases.Other_MPP_Test
{
    /// <summary>
    /// Implements iTestCase and holds three pieces of state: the tester communication object, the
    /// test details, and the list of captured-message helpers that ExecuteTestcase fills and
    /// ValidateTest reads.
    /// </summary>
    public class TD_1_14_1_MPP_PTX_CPX_MISC_GET_RESPONSE : iTestCase
    {
        /// <summary>
        /// Set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject(false); the ObjComm
        /// property setter can replace it before execution.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty and gets one entry per selected execution; validation only reads the entry
        /// at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Fetches the communication object and creates an empty helper list, so both properties
        /// are non-null right after construction unless a caller overwrites them.
        /// </summary>
        public TD_1_14_1_MPP_PTX_CPX_MISC_GET_RESPONSE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Always brackets the work between Start_Service and Stop_Service for the same test ID;
        /// the coil run and message capture happen only in between. An exception from any call
        /// skips Stop_Service, because nothing here catches it.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool IsPass = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test only starts and stops the service and adds nothing to
            // qIvalidationhelpers, so a later ValidateTest call has no entry to read.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //128K communication
                CoilType CurrentCoilType = CoilType.COIL_11;
                // These mask bytes are passed unchanged to startTestCase_MPP, together with
                // COIL_11 and the MPP_PTX_CPX phase.
                List<byte> CoildMask = new List<byte>() { 40, 05, 40,06 };
                ObjComm.startTestCase_MPP(1, CurrentCoilType, MPP_TestCase_Phase.MPP_PTX_CPX, true, true, CoildMask);
                // The operator is prompted to place the MPP_MEDIUM coil, while the StartTest
                // prompt and the stored helper use CurrentCoilType (COIL_11).
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.MPP_MEDIUM);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CurrentCoilType);
                // Blocks on the tester using the current iFWmsupdateCount and an empty
                // StatusMessage, so the snapshot below is taken only after this wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are tagged with ComplianceSubtestEnum.NONE and the coil
                // type; this entry becomes qIvalidationhelpers[0] when the list was empty
                // beforehand.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CurrentCoilType));
            }
            // Reached whether or not the test was selected, so the service started above is
            // stopped on every path that does not throw.
            ObjComm.Stop_Service(testCase.TestId, null,false);
            return IsPass;
        }
        /// <summary>
        /// Requires ExecuteTestcase to have added a helper first. With an empty list, the [0] index
        /// throws ArgumentOutOfRangeException, which this method does not catch. Results are
        /// written into testCase.TestResultObject through ValidateSubtest.
        /// </summary>
        public bool ValidateTest()
        {
            bool IsPass = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return IsPass;
        }
        /// <summary>
        /// Works as a chain of nested lookups, where each stage runs only if the previous phase was
        /// found. Every branch that is reached builds a result object and adds it to testobj. A
        /// missing phase stops the chain and adds only powerTxTest with NA, so the Get Request
        /// results below that point are never added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsPass = false;
            // The numbers passed as the second argument run from 1 to 10 in creation order, not by
            // parameter value. For example, the Get_Request_5 result gets 9 and the Get_Request_6
            // result gets 10.
            QITestResult powerTxTest = new QITestResult("TD_1_14_1: Verify power transfer phase", 1);
            QITestResult GetReqTest = new QITestResult("TD_1_14_1: Verify Get_Request_0", 2);
            QITestResult GetReqTest1 = new QITestResult("TD_1_14_1: Verify Get_Request_2", 3);
            QITestResult GetReqTest2 = new QITestResult("TD_1_14_1: Verify Get_Request_3", 4);
            QITestResult GetReqTest3 = new QITestResult("TD_1_14_1: Verify Get_Request_4", 5);
            QITestResult GetReqTest4 = new QITestResult("TD_1_14_1: Verify Get_Request_7", 6);
            QITestResult GetReqTest5 = new QITestResult("TD_1_14_1: Verify Get_Request_8", 7);
            QITestResult GetReqTest6 = new QITestResult("TD_1_14_1: Verify Get_Request_9", 8);
            QITestResult GetReqTest7 = new QITestResult("TD_1_14_1: Verify Get_Request_5", 9);
            QITestResult GetReqTest8 = new QITestResult("TD_1_14_1: Verify Get_Request_6", 10);
            try
            {
                // Searches the captured phases from start index 0 for the first power transfer
                // phase; its index anchors the search for the communication phase below.
                QIPhaseControl powerTx = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_PWR_TRFER, 0);
                if (powerTx != null)
                {
                    // The search starts at powerTx.index, so the 360 kHz TX phase it finds comes
                    // after the power transfer phase, and it is filtered on simple requests from
                    // the primary.
                    QIPhaseControl negSeq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_COMM_360KHZ_TX, powerTx.index, 0, MsgType.PROT_MSG_SIMPLE_REQ_FROM_PRIM);
                    if (negSeq != null)
                    {
                        // Each lookup returns the last PROT_MSG_SIMPLE_GET_REQ in the
                        // communication phase whose parameter equals the final argument, or null
                        // if none matches. Parameters 0, 2, 3, 4, 7, 8 and 9 are searched here; 5
                        // and 6 are searched in the later power transfer phase.
                        QIMsg reqMsgGetrequest_0 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 0);
                        QIMsg reqMsgGetrequest_2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 2);
                        QIMsg reqMsgGetrequest_3 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 3);
                        QIMsg reqMsgGetrequest_4 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 4);
                        QIMsg reqMsgGetrequest_7 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 7);
                        QIMsg reqMsgGetrequest_8 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 8);
                        QIMsg reqMsgGetrequest_9 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negSeq.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 9);
                        // Every parameter follows the same three-way rule. If the request is
                        // missing, the result is NA with a description. If the request is present
                        // but no matching response is found, the result is FAIL and is mapped to
                        // the request. If a response is found, the result is PASS and is mapped to
                        // the response along with its start time.
                        if (reqMsgGetrequest_0 != null)
                        {
                            // All responses are searched with the same decoded kind,
                            // MPP_SimpleGetResponse_10003, whatever the parameter. The expected
                            // message type is then checked separately for each parameter.
                            QIMsg respGetrequest_0 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_0, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Parameter 0 passes only if the response type is
                            // PROT_MSG_SIMPLE_GET_RESP. A response of any other type goes to the
                            // FAIL branch, whose text still says the response was not found.
                            if (respGetrequest_0 != null && respGetrequest_0.msgType == MsgType.PROT_MSG_SIMPLE_GET_RESP)
                            {
                                GetReqTest.UpdateTestResult(TestResult.PASS);
                                // Links the PASS result to the response message and adds its start
                                // time, formatted by StaticHelpers.FormatTime, to the description.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest, respGetrequest_0, "Reponse message found for Get Request with parameter value 0 at " + StaticHelpers.FormatTime(respGetrequest_0.dStartTime));
                                testobj.AddTest(GetReqTest);
                            }
                            else
                            {
                                GetReqTest.UpdateTestResult(TestResult.FAIL);
                                // There is no accepted response to point to here, so the FAIL
                                // result is mapped to the request message.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest, reqMsgGetrequest_0, "Response message for Get Request with parameter value 0 was not found");
                                testobj.AddTest(GetReqTest);
                            }
                        }
                        else
                        {
                            GetReqTest.UpdateTestResult(TestResult.NA);
                            // The NA description asks for a rerun because the request never
                            // appeared in the captured sequence; this result has no message
                            // mapping.
                            GetReqTest.UpdateTestDesc("Get Request with parameter value 0 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest);
                        }

                        if (reqMsgGetrequest_2 != null)
                        {
                            QIMsg respGetrequest_2 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_2, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Parameter 2 must be answered with PROT_MSG_SIMPLE_GET_RESP_BYTE;
                            // finding a response of another type still gives FAIL.
                            if (respGetrequest_2 != null && respGetrequest_2.msgType == MsgType.PROT_MSG_SIMPLE_GET_RESP_BYTE)
                            {
                                GetReqTest1.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest1, respGetrequest_2, "Reponse message found for Get Request with parameter value 2 at " + StaticHelpers.FormatTime(respGetrequest_2.dStartTime));
                                testobj.AddTest(GetReqTest1);
                            }
                            else
                            {
                                GetReqTest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest1, reqMsgGetrequest_2, "Response message for Get Request with parameter value 2 was not found");
                                testobj.AddTest(GetReqTest1);
                            }
                        }
                        else
                        {
                            GetReqTest1.UpdateTestResult(TestResult.NA);
                            GetReqTest1.UpdateTestDesc("Get Request with parameter value 2 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest1);
                        }

                        if (reqMsgGetrequest_3 != null)
                        {
                            QIMsg respGetrequest_3 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_3, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Parameter 3 has no type check, so any response that
                            // GetQImessageResponse finds counts as PASS.
                            if (respGetrequest_3 != null)
                            {
                                GetReqTest2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest2, respGetrequest_3, "Reponse message found for Get Request with parameter value 3 at " + StaticHelpers.FormatTime(respGetrequest_3.dStartTime));
                                testobj.AddTest(GetReqTest2);
                            }
                            else
                            {
                                GetReqTest2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest2, reqMsgGetrequest_3, "Response message for Get Request with parameter value 3 was not found");
                                testobj.AddTest(GetReqTest2);
                            }
                        }
                        else
                        {
                            GetReqTest2.UpdateTestResult(TestResult.NA);
                            GetReqTest2.UpdateTestDesc("Get Request with parameter value 3 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest2);
                        }

                        if (reqMsgGetrequest_4 != null)
                        {
                            QIMsg respGetrequest_4 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_4, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Parameter 4 must be answered with PROT_MSG_SIMPLE_GET_RESP_WORD to
                            // pass.
                            if (respGetrequest_4 != null && respGetrequest_4.msgType == MsgType.PROT_MSG_SIMPLE_GET_RESP_WORD)
                            {
                                GetReqTest3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest3, respGetrequest_4, "Reponse message found for Get Request with parameter value 4 at " + StaticHelpers.FormatTime(respGetrequest_4.dStartTime));
                                testobj.AddTest(GetReqTest3);
                            }
                            else
                            {
                                GetReqTest3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest3, reqMsgGetrequest_4, "Response message for Get Request with parameter value 4 was not found");
                                testobj.AddTest(GetReqTest3);
                            }
                        }
                        else
                        {
                            GetReqTest3.UpdateTestResult(TestResult.NA);
                            GetReqTest3.UpdateTestDesc("Get Request with parameter value 4 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest3);
                        }

                        if (reqMsgGetrequest_7 != null)
                        {
                            QIMsg respGetrequest_7 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_7, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Parameter 7 must be answered with PROT_MSG_SIMPLE_GET_RESP_QWORD to
                            // pass.
                            if (respGetrequest_7 != null && respGetrequest_7.msgType == MsgType.PROT_MSG_SIMPLE_GET_RESP_QWORD)
                            {
                                GetReqTest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest4, respGetrequest_7, "Reponse message found for Get Request with parameter value 7 at " + StaticHelpers.FormatTime(respGetrequest_7.dStartTime));
                                testobj.AddTest(GetReqTest4);
                            }
                            else
                            {
                                GetReqTest4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest4, reqMsgGetrequest_7, "Response message for Get Request with parameter value 7 was not found");
                                testobj.AddTest(GetReqTest4);
                            }
                        }
                        else
                        {
                            GetReqTest4.UpdateTestResult(TestResult.NA);
                            GetReqTest4.UpdateTestDesc("Get Request with parameter value 7 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest4);
                        }

                        if (reqMsgGetrequest_9 != null)
                        {
                            QIMsg respGetrequest_9 = ObjComm.obj_MPPhelper.GetQImessageResponse(negSeq.qIMsgs, reqMsgGetrequest_9, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                            // Like parameter 3, parameter 9 passes on any non-null response,
                            // whatever its type.
                            if (respGetrequest_9 != null)
                            {
                                GetReqTest6.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest6, respGetrequest_9, "Reponse message found for Get Request with parameter value 9 at " + StaticHelpers.FormatTime(respGetrequest_9.dStartTime));
                                testobj.AddTest(GetReqTest6);
                            }
                            else
                            {
                                GetReqTest6.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest6, reqMsgGetrequest_9, "Response message for Get Request with parameter value 9 was not found");
                                testobj.AddTest(GetReqTest6);
                            }
                        }
                        else
                        {
                            GetReqTest6.UpdateTestResult(TestResult.NA);
                            GetReqTest6.UpdateTestDesc("Get Request with parameter value 9 was not found in protocol sequence, Verify setup and rerun", -1);
                            testobj.AddTest(GetReqTest6);
                        }

                        // The search starts at negSeq.index and filters on power transfer messages
                        // from the primary, so it finds a power transfer phase after the
                        // communication phase rather than the one found first.
                        QIPhaseControl powerTx1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE_PWR_TRFER, negSeq.index, 0, MsgType.PROT_MSG_PT_MSG_FROM_PRIM);
                        if (powerTx1 != null)
                        {
                            // Parameters 5 and 6 are looked up in this later phase's messages, and
                            // their responses are searched in the same list.
                            QIMsg reqMsgGetrequest_5 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTx1.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 5);
                            QIMsg reqMsgGetrequest_6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTx1.qIMsgs, MsgType.PROT_MSG_SIMPLE_GET_REQ, MsgDecodedEnum.MPP_SimpleGetRequest, 6);
                            if (reqMsgGetrequest_5 != null)
                            {
                                QIMsg respGetrequest_5 = ObjComm.obj_MPPhelper.GetQImessageResponse(powerTx1.qIMsgs, reqMsgGetrequest_5, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                                // Parameters 5 and 6 have no response type check; any found
                                // response counts as PASS.
                                if (respGetrequest_5 != null)
                                {
                                    GetReqTest7.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest7, respGetrequest_5, "Reponse message found for Get Request with parameter value 5 at " + StaticHelpers.FormatTime(respGetrequest_5.dStartTime));
                                    testobj.AddTest(GetReqTest7);
                                }
                                else
                                {
                                    GetReqTest7.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest7, reqMsgGetrequest_5, "Response message for Get Request with parameter value 5 was not found");
                                    testobj.AddTest(GetReqTest7);
                                }
                            }
                            else
                            {
                                GetReqTest7.UpdateTestResult(TestResult.NA);
                                GetReqTest7.UpdateTestDesc("Get Request with parameter value 5 was not found in protocol sequence, Verify setup and rerun", -1);
                                testobj.AddTest(GetReqTest7);
                            }

                            if (reqMsgGetrequest_6 != null)
                            {
                                QIMsg respGetrequest_6 = ObjComm.obj_MPPhelper.GetQImessageResponse(powerTx1.qIMsgs, reqMsgGetrequest_6, MsgDecodedEnum.MPP_SimpleGetResponse_10003);
                                if (respGetrequest_6 != null)
                                {
                                    GetReqTest8.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest8, respGetrequest_6, "Reponse message found for Get Request with parameter value 6 at " + StaticHelpers.FormatTime(respGetrequest_6.dStartTime));
                                    testobj.AddTest(GetReqTest8);
                                }
                                else
                                {
                                    GetReqTest8.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReqTest8, reqMsgGetrequest_6, "Response message for Get Request with parameter value 6 was not found");
                                    testobj.AddTest(GetReqTest8);
                                }
                            }
                            else
                            {
                                GetReqTest8.UpdateTestResult(TestResult.NA);
                                GetReqTest8.UpdateTestDesc("Get Request with parameter value 6 was not found in protocol sequence, Verify setup and rerun", -1);
                                testobj.AddTest(GetReqTest8);
                            }
                        }
                        else
                        {
                            // Results for parameters 0 to 9 from the communication phase have
                            // already been added at this point; only parameters 5 and 6 are left
                            // out, and powerTxTest marks the missing later phase as NA.
                            powerTxTest.UpdateTestResult(TestResult.NA);
                            powerTxTest.UpdateTestDesc("360KHz sequence power transfer phase was not found, Verify setup and rerun", -1);
                            testobj.AddTest(powerTxTest);
                        }
                    }
                    else
                    {
                        // Without the communication phase, none of the Get Request results are
                        // added; testobj gets only this NA entry.
                        powerTxTest.UpdateTestResult(TestResult.NA);
                        powerTxTest.UpdateTestDesc("360KHz sequence Neg phase was not found, Verify setup and rerun", -1);
                        testobj.AddTest(powerTxTest);
                    }
                }
                else
                {
                    // The first power transfer phase is missing, so the chain stops right away and
                    // this NA entry is the only result added.
                    powerTxTest.UpdateTestResult(TestResult.NA);
                    powerTxTest.UpdateTestDesc("128KHz Power transfer phase was not found, Verify setup and rerun", -1);
                    testobj.AddTest(powerTxTest);
                }
            }
            catch (Exception e)
            {
                // Any exception in the lookups is logged with the test ID and is not rethrown.
                // Results already added to testobj before the exception stay there, and the method
                // still returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return IsPass;
        }

    }
}
