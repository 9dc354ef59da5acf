/*
 * Runs one compliance test case and grades how quickly Get Requests are answered. ExecuteTestcase
 * starts the service and, if the test is selected, drives the tester through an MPP run on the 361
 * kHz sequence phase. It then waits for messages and stores the captured set in
 * qIvalidationhelpers. ValidateTest hands the first stored set to ValidateSubtest. ValidateSubtest
 * finds a power transfer phase marked by a DSID message, then the instant phase after it, and then
 * a later power transfer phase marked by an Extended_Control_Error message. It grades each Get
 * Request parameter value by its response type and timing and records one result per checkpoint.
 * ExecuteTestcase must run before ValidateTest, because the stored set only exists after it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.MPPTestCases.Other_MPP_Test
{
    /// <summary>
    /// Implements iTestCase; the three public properties are the way the caller supplies the test
    /// details and the way the captured message sets are read back.
    /// </summary>
    public class TD_1_10_7_2_MPP_PTX_CPX_MISC_GET_RESPONSE_TIME : iTestCase
    {
        /// <summary>
        ///  Test ID for  TD 1.10.7.2 - MPP_PTX_CPX_MISC_GET_RESPONSE_TIME
        /// </summary>

        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase, which is null until the caller assigns it; ExecuteTestcase
        /// reads TestId and TestResultObject from it with no null check, so it must be set first.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured message sets, one appended per selected run of ExecuteTestcase;
        /// ValidateTest reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The constructor fills this from GetTesterCommCfgObject, so a setter call is only needed
        /// to swap in another communication object.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Prepares a test object whose communication object is ready and whose list of captured
        /// sets is empty; testCase still has to be assigned by the caller.
        /// </summary>
        public TD_1_10_7_2_MPP_PTX_CPX_MISC_GET_RESPONSE_TIME()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation=new List<QIvalidationhelper>();
        }

        /// <summary>
        ///  This method exceute the test case:TD_1_10_7_2 - MPP_PTX_CPX_MISC_GET_RESPONSE_TIME
        /// </summary>
        /// <returns>bool</returns>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started before the selection check, so Start_Service and the matching
            // Stop_Service below run even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId); // 1.Start Service
            // Only a selected test drives the tester and adds a captured set; if this is false the
            // list stays empty, and ValidateTest's qIvalidationhelpers[0] would throw, since that
            // read sits outside any try block.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is used for the run setup, the stop interaction and the tag
                // on the captured set, while the start interaction below passes NormalPower.
                CoilType rxPower = CoilType.LowPower;
                // Six bytes are added in this order and passed unchanged to startTestCase_MPP as
                // the configuration list; their meaning is defined by that call, not here.
                List<byte> _configWordForXPT = new List<byte>();
                _configWordForXPT.Add(0x28);
                _configWordForXPT.Add(0x00);
                _configWordForXPT.Add(0x05);
                _configWordForXPT.Add(0x28);
                _configWordForXPT.Add(0x00);
                _configWordForXPT.Add(0x06);
                // Starts the MPP run on the 361 kHz sequence phase with the low-power coil type
                // and the byte list above; the numeric and boolean arguments are passed as they
                // stand.
                ObjComm.startTestCase_MPP(2, rxPower, MPP_TestCase_Phase.PHASE_361_Khz_Seq, true, true, _configWordForXPT, 0, 0, false, true, -1);
              
                // Start is sent before stop; both pass true, true, false for the trailing flags,
                // and they differ in the coil type given.
                ObjComm.Pol_UserInteractions(TestAction.START_TEST_CASE, CoilType.NormalPower, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.STOP_TEST_CASE, rxPower, true, true, false);
                // The wait comes between the stop interaction and Getupdatedmsgs, using the
                // current iFWmsupdateCount and an empty StatusMessage, so the messages read on the
                // next line are those available after it returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are wrapped with subtest A and the coil type, and this
                // entry becomes index 0 that ValidateTest relies on.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, rxPower));
            }
            ObjComm.Stop_Service(testCase.TestId); // 3. Stop Service
            return bRetVal;
        }

        /// <summary>
        /// This method Check and Report the compliance results
        /// </summary>
        /// <returns>bool</returns>

        public bool ValidateTest()
        {
            bool bRetVal = false;
            // Only the first captured set is graded, and its checkpoints are added to the test's
            // own result object.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bRetVal;

        }

  /// <summary>
  /// Grades one captured set and adds its checkpoints to testobj. It always returns false, and the
  /// outcome is carried by the results added to testobj. A checkpoint is only added when its phase
  /// was found, so a missing phase yields a single M_Power_transfer_phase failure in place of the
  /// checkpoints below it.
  /// </summary>
  public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
    {
            bool bRetVal = false;
            // Each checkpoint gets its own QITestResult with a title and a number; nothing is
            // recorded until AddTest is called, so unreached checkpoints never show up in testobj.
            QITestResult M_Power_transfer_phase = new QITestResult("TD_1_10_7_2 : Verify power transfer phase", 1);
            QITestResult Checkpoint_Test_ID_15 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_0", 2);

            QITestResult Checkpoint_Test_ID_16 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_2", 3);

            QITestResult Checkpoint_Test_ID_17 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_3", 4);

            QITestResult Checkpoint_Test_ID_18 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_4", 5);

            QITestResult Checkpoint_Test_ID_19 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_7", 6);

            QITestResult Checkpoint_Test_ID_21 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_9", 8);

            QITestResult Checkpoint_Test_ID_20 = new QITestResult("TD_1_10_7_2 : Verify tResponse for Get_Request_5", 9);

            QITestResult Checkpoint_Test_ID_22 = new QITestResult("TD_1_10_7_2  : Verify tResponse for Get_Request_6", 10);

            // Any exception is logged in the catch below and not rethrown; checkpoints added
            // before the throw stay in testobj, and later ones are skipped.
            try
            {

                //Access Power transfer phase messages
                QIPhaseControl QIphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.DSID, 0);
                // The DSID-marked power transfer phase is the anchor; its index is the starting
                // point for the instant-phase search, so nothing can be graded without it.
                if (QIphase != null)
                {

                    //Access Get request message
                    QIPhaseControl qIPhaseControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Instant_Phase, QIphase.index, 0, MsgType.NONE, 0);
                    // Get Requests for values 0, 2, 3, 4, 7 and 9 are looked up only inside this
                    // instant phase, which is searched starting from the power transfer phase's
                    // index.
                    if (qIPhaseControl != null)
                    {

                        // The fourth argument selects the Get Request parameter value, matching
                        // the "parameter value N" wording in the messages below; a null result
                        // means no such request was found.
                        QIMsg req_0_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 0, -1);
                        QIMsg req_2_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 2, -1);
                        QIMsg req_3_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 3, -1);
                        QIMsg req_4_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 4, -1);
                        QIMsg req_7_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 7, -1);
                        QIMsg req_9_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 9, -1);



                        // Every request below is graded the same way. A missing request gives FAIL
                        // with a setup hint. A found request whose response is missing or of
                        // another type gives NotAssessed. Otherwise Verify_tResponse sets the
                        // result from the timing. The checkpoint is added in all three cases.
                        if (req_0_First != null)
                        {
                            QIMsg ACK_0_Req_11 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs,req_0_First,MsgDecodedEnum.CPDL_PKT);
                            // For value 0 the only accepted response type is CPAck; any other type
                            // falls to NotAssessed even if a response exists.
                            if(ACK_0_Req_11!=null && (ACK_0_Req_11.msgType==MsgType.CPAck))
                            {
                                // Timing is judged within the same instant-phase messages used to
                                // find the request, passing CP_GET_REQ and false as the remaining
                                // arguments.
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs,Checkpoint_Test_ID_15, req_0_First, MsgDecodedEnum.CP_GET_REQ, false);
                                
                            }
                            else
                            {
                                Checkpoint_Test_ID_15.UpdateTestResult(TestResult.NotAssessed);
                                // The NotAssessed result is paired with the request message and
                                // this text through UpdateTestResultswithMapping, unlike the FAIL
                                // branch, which only sets a description.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_15, req_0_First, "Response message for Get Request with parameter value 0 was not found"
                                    );
                              
                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_15.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_15.UpdateTestDesc("Get Request with parameter value 0 was not found in protocol sequence, Verify setup and rerun", -1);
                           
                        }
                        // Added after either branch, so checkpoint 15 is always reported once the
                        // instant phase exists.
                        testobj.AddTest(Checkpoint_Test_ID_15, true);

                        if (req_2_First != null)
                        {
                            QIMsg ACK_2_Req_11 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, req_2_First, MsgDecodedEnum.CPDL_PKT);
                            // For value 2 the accepted response type is CPtRPond.
                            if (ACK_2_Req_11 != null && (ACK_2_Req_11.msgType == MsgType.CPtRPond))
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs,Checkpoint_Test_ID_16, req_2_First, MsgDecodedEnum.CP_GET_REQ, false);

                            }
                            else
                            {
                                Checkpoint_Test_ID_16.UpdateTestResult(TestResult.NotAssessed);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_16, req_2_First, "Response message for Get Request with parameter value 2 was not found"
                                    );

                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_16.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_16.UpdateTestDesc("Get Request with parameter value 2 was not found in protocol sequence, Verify setup and rerun", -1);

                        }
                        testobj.AddTest(Checkpoint_Test_ID_16, true);

                        if (req_3_First != null)
                        {
                            QIMsg ACK_3_Req_11 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, req_3_First, MsgDecodedEnum.CPDL_PKT);
                            // For value 3 the accepted response type is CPtBEACONMAX.
                            if (ACK_3_Req_11 != null && (ACK_3_Req_11.msgType == MsgType.CPtBEACONMAX))
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs, Checkpoint_Test_ID_17, req_3_First, MsgDecodedEnum.CP_GET_REQ, false);

                            }
                            else
                            {
                                Checkpoint_Test_ID_17.UpdateTestResult(TestResult.NotAssessed);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_17, req_3_First, "Response message for Get Request with parameter value 3 was not found"
                                    );

                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_17.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_17.UpdateTestDesc("Get Request with parameter value 3 was not found in protocol sequence, Verify setup and rerun", -1);

                        }
                        testobj.AddTest(Checkpoint_Test_ID_17, true);

                        if (req_4_First != null)
                        {
                            QIMsg ACK_4_Req_11 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, req_4_First, MsgDecodedEnum.CPDL_PKT);
                            // For value 4 the accepted response type is CPtRPonlegacy.
                            if (ACK_4_Req_11 != null && (ACK_4_Req_11.msgType == MsgType.CPtRPonlegacy))
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs, Checkpoint_Test_ID_18, req_4_First, MsgDecodedEnum.CP_GET_REQ, false);

                            }
                            else
                            {
                                Checkpoint_Test_ID_18.UpdateTestResult(TestResult.NotAssessed);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_18, req_4_First, "Response message for Get Request with parameter value 4 was not found"
                                    );

                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_18.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_18.UpdateTestDesc("Get Request with parameter value 4 was not found in protocol sequence, Verify setup and rerun", -1);

                        }
                        testobj.AddTest(Checkpoint_Test_ID_18, true);

                        if (req_7_First != null)
                        {
                            QIMsg ACK_7_Req_11 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, req_7_First, MsgDecodedEnum.CPDL_PKT);
                            // For value 7 the accepted response type is CPtPING.
                            if (ACK_7_Req_11 != null && (ACK_7_Req_11.msgType == MsgType.CPtPING))
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs, Checkpoint_Test_ID_19, req_7_First, MsgDecodedEnum.CP_GET_REQ, false);

                            }
                            else
                            {
                                Checkpoint_Test_ID_19.UpdateTestResult(TestResult.NotAssessed);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_19, req_7_First, "Response message for Get Request with parameter value 7 was not found"
                                    );

                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_19.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_19.UpdateTestDesc("Get Request with parameter value 7 was not found in protocol sequence, Verify setup and rerun", -1);

                        }
                        testobj.AddTest(Checkpoint_Test_ID_19, true);




                        if (req_9_First != null)
                        {
                            QIMsg ACK_9_Req_7 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, req_9_First, MsgDecodedEnum.CPDL_PKT);
                            // For value 9 the accepted response type is CPLastTxPing; its result
                            // goes to Checkpoint_Test_ID_21.
                            if (ACK_9_Req_7 != null && (ACK_9_Req_7.msgType == MsgType.CPLastTxPing))
                            {
                                // This call passes MsgDecodedEnum.Error where the other timing
                                // checks pass CP_GET_REQ.
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl.qIMsgs, Checkpoint_Test_ID_21, req_9_First, MsgDecodedEnum.Error, false);

                            }
                            else
                            {
                                Checkpoint_Test_ID_21.UpdateTestResult(TestResult.NotAssessed);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_21, req_9_First, "Response message for Get Request with parameter value 9 was not found"
                                    );

                            }

                        }
                        else
                        {
                            Checkpoint_Test_ID_21.UpdateTestResult(TestResult.FAIL);
                            Checkpoint_Test_ID_21.UpdateTestDesc("Get Request with parameter value 9 was not found in protocol sequence, Verify setup and rerun", -1);

                        }
                        testobj.AddTest(Checkpoint_Test_ID_21, true);
                        
                        //160kHz Get request messages
                        QIPhaseControl qIPhaseControl_160 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index, 0, MsgType.Extended_Control_Error, 0);
                        // This second power transfer phase is searched starting from the instant
                        // phase's index and is marked by an Extended_Control_Error message; values
                        // 5 and 6 are looked up only here.
                        if (qIPhaseControl_160 != null)
                        {

                            QIMsg req_5_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl_160.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 5, -1);
                            QIMsg req_6_First = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhaseControl_160.qIMsgs, MsgType.CPGetReq, MsgDecodedEnum.CP_GET_REQ, 6, -1);
                           
                            if (req_5_First != null)
                            {
                                QIMsg ACK_5_Req_3 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_160.qIMsgs, req_5_First, MsgDecodedEnum.CPDL_PKT);
                                // For value 5 the accepted response type is CPtBEACONMIN, and
                                // timing is judged within this later phase's messages.
                                if (ACK_5_Req_3 != null && (ACK_5_Req_3.msgType == MsgType.CPtBEACONMIN))
                                {
                                    ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl_160.qIMsgs, Checkpoint_Test_ID_20, req_5_First, MsgDecodedEnum.CP_GET_REQ, false);

                                }
                                else
                                {
                                    Checkpoint_Test_ID_20.UpdateTestResult(TestResult.NotAssessed);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_20, req_5_First, "Response message for Get Request with parameter value 5 was not found"
                                        );

                                }

                            }
                            else
                            {
                                Checkpoint_Test_ID_20.UpdateTestResult(TestResult.FAIL);
                                Checkpoint_Test_ID_20.UpdateTestDesc("Get Request with parameter value 5 was not found in protocol sequence, Verify setup and rerun", -1);

                            }
                            // Added whether value 5 passed, failed or was not assessed, as long as
                            // the later phase was found.
                            testobj.AddTest(Checkpoint_Test_ID_20, true);

                            if (req_6_First != null)
                            {
                                QIMsg ACK_6_Req_2 = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControl_160.qIMsgs, req_6_First, MsgDecodedEnum.CPDL_PKT);
                                // For value 6 the accepted response type is CPtBEACONMEDIUM.
                                if (ACK_6_Req_2 != null && (ACK_6_Req_2.msgType == MsgType.CPtBEACONMEDIUM))
                                {
                                    ObjComm.obj_MPPhelper.Verify_tResponse(qIPhaseControl_160.qIMsgs, Checkpoint_Test_ID_22, req_6_First, MsgDecodedEnum.CP_GET_REQ, false);

                                }
                                else
                                {
                                    Checkpoint_Test_ID_22.UpdateTestResult(TestResult.NotAssessed);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Checkpoint_Test_ID_22, req_6_First, "Response message for Get Request with parameter value 6 was not found"
                                        );

                                }

                            }
                            else
                            {
                                Checkpoint_Test_ID_22.UpdateTestResult(TestResult.FAIL);
                                Checkpoint_Test_ID_22.UpdateTestDesc("Get Request with parameter value 6 was not found in protocol sequence, Verify setup and rerun", -1);

                            }
                            testobj.AddTest(Checkpoint_Test_ID_22, true);

                        }
                        else
                        {
                            // Reached when the later phase is missing: checkpoints 20 and 22 are
                            // never added, while the six checkpoints above stay recorded.
                            M_Power_transfer_phase.UpdateTestResult(TestResult.FAIL);
                            M_Power_transfer_phase.UpdateTestDesc("360KHz sequence power transfer phase was not found, Verify setup and rerun", -1);
                            testobj.AddTest(M_Power_transfer_phase, true);
                        }
                    }
                    else
                    {
                        // Reached when no instant phase follows the first power transfer phase; no
                        // Get Request checkpoint is added at all.
                        M_Power_transfer_phase.UpdateTestResult(TestResult.FAIL);
                        M_Power_transfer_phase.UpdateTestDesc("360KHz sequence Neg phase was not found, Verify setup and rerun", -1);
                        testobj.AddTest(M_Power_transfer_phase, true);
                    }
                }
                else
                {
                    // Reached when no DSID-marked power transfer phase exists; this single failure
                    // is the only entry added for the set.
                    M_Power_transfer_phase.UpdateTestResult(TestResult.FAIL);
                    M_Power_transfer_phase.UpdateTestDesc("128KHz Power transfer phase was not found, Verify setup and rerun", -1);
                    testobj.AddTest(M_Power_transfer_phase, true);
                }

            }
            catch (Exception e)
            {
                // The log entry carries the test id and the exception text, and execution then
                // falls through to the return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebug, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return bRetVal;
        }

    }

}
