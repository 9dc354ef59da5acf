/*
 * Runs one MPP compliance test that drives the tester through a power-transfer sequence and then
 * checks how the device answered a series of Get Request messages. ExecuteTestcase opens the
 * tester service, starts the MPP sequence, sends place and remove interactions, waits for messages
 * and stores what was captured in qIvalidationhelpers. ValidateTest hands the first stored helper
 * to ValidateSubtest, which finds three phases in a chain, each lookup anchored on the index of
 * the phase found before it, and pairs each Get Request with its response. Every outcome is added
 * as a child result of the test's QITestResult, so ExecuteTestcase must run before ValidateTest on
 * the same instance.
 */
#region Using
using AppFrameWork;
using TelroTraTPR;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

#endregion

namespace QiDataModelTPR.MPPTestCases.Other_MPP_Test
{
    /// <summary>
    /// Implements iTestCase; the caller sets testCase before calling ExecuteTestcase and later
    /// ValidateTest, and the two calls share state only through ObjComm and the helper list.
    /// </summary>
    public class TD_1_10_7_1_MPP_PTX_CPX_MISC_GET_RESPONSE : iTestCase
    {
        #region Data Members
        /// <summary>
        /// Tester connection used both to drive the hardware in ExecuteTestcase and to reach
        /// obj_MPPhelper during validation; filled by the constructor, replaceable through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion

        #region Public Methods

        /// <summary>
        /// Lets the caller swap the communication object after construction; all later calls on
        /// this instance then go through the new object.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        { get => m_ObjComm; set { m_ObjComm = value; } }

        /// <summary>
        /// Test description and result container; ExecuteTestcase reads TestId and TestResultObject
        /// from it without a null check, so it must be set first.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            { return testObj; }
            set
            { testObj = value; }
        }

        /// <summary>
        /// Backing field for testCase, null until the caller assigns it.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captured message sets, one added per selected run of ExecuteTestcase; ValidateTest reads
        /// only the entry at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            { _qivalidation = value; }
        }

        /// <summary>
        /// Starts empty from the constructor; stays empty if the test is not selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Gets the tester configuration through the factory call with false and starts an empty
        /// helper list so ExecuteTestcase can append without a null check.
        /// </summary>
        public TD_1_10_7_1_MPP_PTX_CPX_MISC_GET_RESPONSE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Opens the service, runs the sequence only when the test is selected, captures messages,
        /// and always closes the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool iReturn = false;
            // The service is started before the selection check, so Stop_Service below is reached
            // on both paths and the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the test is not selected nothing is captured and no helper is added, which
            // leaves ValidateTest with an empty list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // SelectCoil is used both to start the sequence and to tag the captured messages,
                // so changing it here changes both.
                CoilType SelectCoil = CoilType.B13;

                // Raw request bytes passed unchanged to startTestCase_MPP.
                List<byte> DPPRequest = new List<byte>() { 0x28, 0x00, 0x05, 0x28, 0x00, 0x06 };

                // Starts the MPP sequence in the power transfer phase with the chosen coil and the
                // request bytes; the later waits and captures depend on this sequence running.
                ObjComm.startTestCase_MPP(1,
                   SelectCoil,
                      MPP_TestCase_Phase.Power_Transfer_Phase,
                           true,
                           true,
                           DPPRequest,
                           0, 0, false, true, -1);

                // send UI Interactions

                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.B10, true, true, false);
                // The remove is sent after the place above; the place uses CoilType.B10 while the
                // remove uses SelectCoil.
                ObjComm.Pol_UserInteractions(TestAction.Remove, SelectCoil, true, true, false);


                // Blocks until the tester reports messages, passing the current update count and
                // an empty status message so only new traffic is collected.
                ObjComm.waitforvalidMsgs(10, 180,
                    ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores the messages gathered by the wait, tagged as a test step for SelectCoil;
                // ValidateSubtest later reads their QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestStep, SelectCoil));
            }
            // Runs whether or not the test was selected, closing the service opened above.
            ObjComm.Stop_Service(testCase.TestId);

            return iReturn;
        }

        /// <summary>
        /// Delegates to ValidateSubtest with the test's own result object; the index 0 access is
        /// outside any try block, so it throws if ExecuteTestcase added no helper.
        /// </summary>
        public bool ValidateTest()
        {
            bool iReturn = false;
            // The return value of ValidateSubtest is ignored; outcomes are read from
            // testCase.TestResultObject.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return iReturn;
        }
        /// <summary>
        /// Walks three chained phases and records a PASS, FAIL or Warning per Get Request parameter
        /// into testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iReturn = false;
            // All results are built up front so any of them can be filled and added on whichever
            // branch is reached; TR_TestPhase is used only when a phase lookup fails.
            QITestResult TR_TestPhase = new QITestResult("TD_1_10_7_1 : Verify power transfer phase", 1);
            QITestResult TR_Req_0 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_0", 2);
            QITestResult TR_Req_2 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_2", 3);
            QITestResult TR_Req_3 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_3", 4);
            QITestResult TR_Req_4 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_4", 5);
            QITestResult TR_Req_7 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_7", 6);
            QITestResult TR_Req_9 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_9", 8);
            QITestResult TR_Req_5 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_5", 9);
            QITestResult TR_Req_6 = new QITestResult("TD_1_10_7_1 : Verify Get_Request_6", 10);

            // Any exception is logged and swallowed, so results already added to testobj before
            // the throw remain.
            try
            {
                // First link of the chain: a power transfer phase found through
                // MsgType.MPP_RESPONSE_TIMEOUT; if absent, only a phase Warning is recorded.
                QIPhaseControl PTX_Neg_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                   Phase_Type.Power_transfer_Phase,
                   0, 0, MsgType.MPP_RESPONSE_TIMEOUT, 0);
                if (PTX_Neg_Phase != null)
                {
                    // Passes PTX_Neg_Phase.index so this search depends on where the first phase
                    // was found, looking for a corrections-and-controls phase through
                    // Rx_to_Tx_Data.
                    QIPhaseControl PTX_360_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                          Phase_Type.PTX_corrections_and_controls,
                          PTX_Neg_Phase.index, 0, MsgType.Rx_to_Tx_Data);
                    if (PTX_360_Phase != null)
                    {
                        //Get_Request_0 response message
                        QIMsg GR_0_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST);
                        // The request for parameter 0 above is fetched without the trailing
                        // parameter argument that these five lookups pass.
                        QIMsg GR_2_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 2);
                        QIMsg GR_3_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 3);
                        QIMsg GR_4_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 4);
                        QIMsg GR_7_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 7);
                        QIMsg GR_9_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_360_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 9);

                        // Stays null until the third lookup runs after the six requests of this
                        // phase are checked.
                        QIPhaseControl PTX_300_Phase = null;

                        #region PTX_Neg_Phase get requsts validation
                        // Each block below follows one rule: no request gives Warning; a response
                        // of the expected type gives PASS; any other outcome gives FAIL. Parameter
                        // 0 expects Charge_Status.
                        if (GR_0_req != null)
                        {
                            // The response is searched in the same phase's message list, starting
                            // from the request found above.
                            QIMsg Res_0_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_0_req, MsgDecodedEnum.Response);

                            // A response that exists but has another msgType counts as a failure,
                            // the same as no response.
                            if (Res_0_req != null && Res_0_req.msgType == MsgType.Charge_Status)
                            {
                                TR_Req_0.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                           TR_Req_0, Res_0_req, "Response message found for Get Request with parameter value 0 at " +
                                           Res_0_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_0.UpdateTestResult(TestResult.FAIL);
                                // On failure the result is mapped to the request message, since
                                // there may be no response to point at.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_0, GR_0_req, "Response message for Get Request with parameter value 0 was not found");
                            }
                        }
                        else
                        {
                            // Missing request means the sequence did not produce it, so this is a
                            // Warning, not a FAIL, and no response search runs.
                            TR_Req_0.UpdateTestResult(TestResult.Warning);
                            TR_Req_0.UpdateTestDesc("Get Request with parameter value 0 was not found in protocol sequence, Verify setup and rerun");
                        }
                        // Each result is added right after its block, so the order in testobj is
                        // 0, 2, 3, 4, 7, 9, then 5 and 6.
                        testobj.AddTest(TR_Req_0);

                        if (GR_2_req != null)
                        {
                            QIMsg Res_2_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_2_req, MsgDecodedEnum.Response);

                            // Parameter 2 expects SPP_COMMUNICATIONS_ERROR as the response type.
                            if (Res_2_req != null && Res_2_req.msgType == MsgType.SPP_COMMUNICATIONS_ERROR)
                            {
                                TR_Req_2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                          TR_Req_2, Res_2_req, "Response message found for Get Request with parameter value 2 at " +
                                          Res_2_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_2.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_2, GR_2_req, "Response message for Get Request with parameter value 2 was not found");
                            }
                        }
                        else
                        {
                            TR_Req_2.UpdateTestResult(TestResult.Warning);
                            TR_Req_2.UpdateTestDesc("Get Request with parameter value 2 was not found in protocol sequence, Verify setup and rerun");
                        }
                        testobj.AddTest(TR_Req_2);

                        if (GR_3_req != null)
                        {
                            QIMsg Res_3_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_3_req, MsgDecodedEnum.Response);

                            // Parameter 3 expects P_TX_INPUT_POWER.
                            if (Res_3_req != null && Res_3_req.msgType == MsgType.P_TX_INPUT_POWER)
                            {
                                TR_Req_3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                    TR_Req_3, Res_3_req, "Response message found for Get Request with parameter value 3 at " +
                                    Res_3_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_3.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_3, GR_3_req, "Response message for Get Request with parameter value 3 was not found");
                            }
                        }
                        else
                        {
                            TR_Req_3.UpdateTestResult(TestResult.Warning);
                            TR_Req_3.UpdateTestDesc("Get Request with parameter value 3 was not found in protocol sequence, Verify setup and rerun");
                        }
                        testobj.AddTest(TR_Req_3);

                        if (GR_4_req != null)
                        {
                            QIMsg Res_4_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_4_req, MsgDecodedEnum.Response);

                            // Parameter 4 expects MPP_RESPONSE_TIMEOUT.
                            if (Res_4_req != null && Res_4_req.msgType == MsgType.MPP_RESPONSE_TIMEOUT)
                            {
                                TR_Req_4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                    TR_Req_4, Res_4_req, "Response message found for Get Request with parameter value 4 at " +
                                    Res_4_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_4, GR_4_req, "Response message for Get Request with parameter value 4 was not found");
                            }
                        }
                        else
                        {
                            TR_Req_4.UpdateTestResult(TestResult.Warning);
                            TR_Req_4.UpdateTestDesc("Get Request with parameter value 4 was not found in protocol sequence, Verify setup and rerun");
                        }
                        testobj.AddTest(TR_Req_4);

                        if (GR_7_req != null)
                        {
                            QIMsg Res_7_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_7_req, MsgDecodedEnum.Response);

                            // Parameter 7 expects SPP_COMMUNICATIONS_ERROR_retransmit_requested.
                            if (Res_7_req != null && Res_7_req.msgType == MsgType.SPP_COMMUNICATIONS_ERROR_retransmit_requested)
                            {
                                TR_Req_7.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                    TR_Req_7, Res_7_req, "Response message found for Get Request with parameter value 7 at " +
                                    Res_7_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_7.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_7, GR_7_req, "Response message for Get Request with parameter value 7 was not found");
                            }
                        }
                        else
                        {
                            TR_Req_7.UpdateTestResult(TestResult.Warning);
                            TR_Req_7.UpdateTestDesc("Get Request with parameter value 7 was not found in protocol sequence, Verify setup and rerun");
                        }
                        testobj.AddTest(TR_Req_7);

                        if (GR_9_req != null)
                        {
                            QIMsg Res_9_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_360_Phase.qIMsgs, GR_9_req, MsgDecodedEnum.Response);

                            // Parameter 9 expects Tx_configuration.
                            if (Res_9_req != null && Res_9_req.msgType == MsgType.Tx_configuration)
                            {
                                TR_Req_9.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                    TR_Req_9, Res_9_req, "Response message found for Get Request with parameter value 9 at " +
                                    Res_9_req.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                TR_Req_9.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_9, GR_9_req, "Response message for Get Request with parameter value 9 was not found");
                            }
                        }
                        else
                        {
                            TR_Req_9.UpdateTestResult(TestResult.Warning);
                            TR_Req_9.UpdateTestDesc("Get Request with parameter value 9 was not found in protocol sequence, Verify setup and rerun");
                        }
                        testobj.AddTest(TR_Req_9);
                        #endregion

                        #region PTX_300_Phase Validation
                        // Third link, anchored on PTX_360_Phase.index and found through
                        // MsgType.Get_Request; it holds the requests for parameters 5 and 6.
                        PTX_300_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                         Phase_Type.Power_transfer_Phase,
                         PTX_360_Phase.index, 0, MsgType.Get_Request);
                        // If this phase is missing, the six results above are already in testobj
                        // and only the phase Warning is added after them; TR_Req_5 and TR_Req_6
                        // are never added.
                        if (PTX_300_Phase != null)
                        {
                            //Get_Request_5 response message
                            QIMsg GR_5_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_300_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 5);
                            //Get_Request_6 response message
                            QIMsg GR_6_req = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTX_300_Phase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.GET_REQUEST, 6);

                            // Parameters 5 and 6 use the same rule as the earlier six, but search
                            // PTX_300_Phase messages.
                            if (GR_5_req != null)
                            {
                                QIMsg Res_5_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_300_Phase.qIMsgs, GR_5_req, MsgDecodedEnum.Response);

                                // Parameter 5 expects IN_BAND_COMMUNICATION.
                                if (Res_5_req != null && Res_5_req.msgType == MsgType.IN_BAND_COMMUNICATION)
                                {
                                    TR_Req_5.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                        TR_Req_5, Res_5_req, "Response message found for Get Request with parameter value 5 at " +
                                        Res_5_req.dStartTime.FormatTime(Units.MILLI));
                                }
                                else
                                {
                                    TR_Req_5.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_5, GR_5_req, "Response message for Get Request with parameter value 5 was not found");
                                }
                            }
                            else
                            {
                                TR_Req_5.UpdateTestResult(TestResult.Warning);
                                TR_Req_5.UpdateTestDesc("Get Request with parameter value 5 was not found in protocol sequence, Verify setup and rerun");
                            }
                            testobj.AddTest(TR_Req_5);

                            if (GR_6_req != null)
                            {
                                QIMsg Res_6_req = ObjComm.obj_MPPhelper.GetQImessageResponse(PTX_300_Phase.qIMsgs, GR_6_req, MsgDecodedEnum.Response);

                                // Parameter 6 expects Renegotiate_Reason.
                                if (Res_6_req != null && Res_6_req.msgType == MsgType.Renegotiate_Reason)
                                {
                                    TR_Req_6.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                                        TR_Req_6, Res_6_req, "Response message found for Get Request with parameter value 6 at " +
                                        Res_6_req.dStartTime.FormatTime(Units.MILLI));
                                }
                                else
                                {
                                    TR_Req_6.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TR_Req_6, GR_6_req, "Response message for Get Request with parameter value 6 was not found");
                                }
                            }
                            else
                            {
                                TR_Req_6.UpdateTestResult(TestResult.Warning);
                                TR_Req_6.UpdateTestDesc("Get Request with parameter value 6 was not found in protocol sequence, Verify setup and rerun");
                            }
                            testobj.AddTest(TR_Req_6);
                        }
                        #endregion
                        else
                        {
                            // Reached when the third phase is missing; the else binds to the if
                            // above, as the preprocessor line between them has no effect on code.
                            TR_TestPhase.UpdateTestResult(TestResult.Warning);
                            TR_TestPhase.UpdateTestDesc("360KHz sequence power transfer phase was not found, Verify setup and rerun");
                            testobj.AddTest(TR_TestPhase, true);
                        }
                    }
                    else
                    {
                        // Second phase missing: no request result is added, only this Warning.
                        TR_TestPhase.UpdateTestResult(TestResult.Warning);
                        TR_TestPhase.UpdateTestDesc("360KHz sequence Neg phase was not found, Verify setup and rerun");
                        testobj.AddTest(TR_TestPhase, true);
                    }
                }
                else
                {
                    // First phase missing: the whole chain stops and only this Warning is
                    // recorded.
                    TR_TestPhase.UpdateTestResult(TestResult.Warning);
                    TR_TestPhase.UpdateTestDesc("128KHz Power transfer phase was not found, Verify setup and rerun");
                    testobj.AddTest(TR_TestPhase, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the test id and the exception text; no result is added for the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            // Returns iReturn, which nothing in this method assigns after its declaration; results
            // are read from testobj.
            return iReturn;
        }

        #endregion
    }
}
