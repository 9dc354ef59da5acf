/*
 * Runs one tester session in which the tester sends the PTx an authentication CHALLENGE, then
 * grades the PTx's reply. ExecuteTestcase always opens the tester service. For a selected case
 * only, it configures the SECONDARY_PTU coil, sets the authentication header certificate index
 * field to 2, powers the coils on and off, waits for messages and stores a snapshot in
 * qIvalidationhelpers. The parameterless ValidateTest runs the detailed check only when that list
 * holds a snapshot, and the check reads its messages from ObjComm's stream service rather than
 * from the snapshot. ExecuteTestcase has to run first, because otherwise the list stays empty and
 * the case is reported as aborted.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR
{
    namespace SyreZo
    {
        public class TD_1_1_3_PTX_APX_CRT_IRE_CHA_001 : iTestCase
        {
            /// <summary>
            /// Taken from GetTesterCommCfgObject in the constructor; both the capture in
            /// ExecuteTestcase and the message lookup in ValidateTest go through this one object.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            private QiDataResultsModel.TestCaseDetails testObj = null;

            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

            /// <summary>
            /// A selected run appends one helper, and only index 0 is ever validated, so Count is
            /// what tells ValidateTest whether a capture took place.
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            private List<QIvalidationhelper> _qivalidation = null;

            public TD_1_1_3_PTX_APX_CRT_IRE_CHA_001 ()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase ()
            {
                bool testCaseResult = false;

                // The service is started whether or not the case is selected, and Stop_Service
                // below closes it on both paths.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.SECONDARY_PTU, false);

                    ObjComm.StartTestCase_V_1_3(10, CoilType.SECONDARY_PTU, SectionID.AUTHENTICATION_STAGE_COMMAND, false, true,
                                         null, false, -1, true, 0, false,
                                         false, 1);
                    // The certificate index field and message caching are set after
                    // StartTestCase_V_1_3 and before power is applied, so they are in place for
                    // the exchange that follows.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_HEADER_CERT_INDEX, 2);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    // Power starts on the PRIMARY coil and is stopped on SECONDARY_PTU after
                    // WaitFor(500); waitforvalidMsgs then receives the ten-minute timing
                    // parameter, the FW update count and the empty status message from
                    // AddStatusMsgs.
                    ObjComm.Pol_UserInteractions(TestAction.POWER_START, CoilType.PRIMARY, true);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.POWER_STOP, CoilType.SECONDARY_PTU, true);
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The snapshot is taken only after the wait, so it holds what arrived during
                    // the exchange; caching is switched off only after that.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMPULSORY, CoilType.SECONDARY_PTU));

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                // testCaseResult is not assigned in this method, so callers get false; pass or
                // fail is decided later by ValidateTest.
                return testCaseResult;
            }

            public bool ValidateTest ()
            {
                bool success = false;
                // With a snapshot, the detailed check adds its sub-tests to the case's result
                // object, and that object's own TestResult is then passed back through
                // UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // With no snapshot, a result already at PASS is kept; any other result becomes
                    // Failed_AbortedTest with a rerun message.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Failed_AbortedTest);
                        testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete messages, Verify the setup and rerun"));
                    }
                }
                return success;
            }

            /// <summary>
            /// Finds the first AUTH_CHALLENGE and the reply GetAuthMsgResponse pairs with it. An
            /// ERROR reply adds sub-test 1 as PASS and sub-test 2 judged on the error field. Any
            /// other reply, or none, adds only sub-test 1 as FAIL. A missing CHALLENGE adds
            /// sub-test 1 as Failed_AbortedTest. bResult is never set, so the outcome lives only in
            /// qITest.
            /// </summary>
            public bool ValidateTest (QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                #region  "Variable declaration"

                bool bResult = false;

                QiDataResultsModel.QITestResult qITest1 = new QiDataResultsModel.QITestResult("Verify Response of CHALLENGE", 1);
                QiDataResultsModel.QITestResult qITest2 = new QiDataResultsModel.QITestResult("Verify ERROR CODE", 2);

                #endregion

                try
                {
                    List<AuthMsg> AuthEventList = ObjComm.m_StrmSrv.AuthMsgList;

                    AuthMsg msg = AuthEventList.Find(x => x.AuthMsgType == AuthenticationMsgType.AUTH_CHALLENGE);
                    if (msg != null)
                    {
                        AuthMsg Rcvdmsg = ObjComm.objhelper.GetAuthMsgResponse(AuthEventList, msg);
                        if (Rcvdmsg != null)
                        {
                            if (Rcvdmsg.AuthMsgType == AuthenticationMsgType.AUTH_ERROR)
                            {
                                qITest1.UpdateTestResult(TestResult.PASS);
                                qITest1.UpdateTestDesc("PTx initiated Error response for CHALLENGE");
                                qITest.AddTest(qITest1);                               

                                qITest2.UpdateTestResult(TestResult.PASS);
                                // Sub-test 2 starts at PASS and is lowered only when
                                // INDIVIDUAL_ERR_AUTH_IX does not decode to 0x01; for example, a
                                // decoded 0x02 gives FAIL with the not-set text.
                                if (Rcvdmsg.msgElements.GetMsgElement(MsgDecodedEnum.INDIVIDUAL_ERR_AUTH_IX).DecodedVal != 0x01)
                                {
                                    qITest2.TestResult = TestResult.FAIL;
                                    qITest2.UpdateTestDesc("Error code not set to 0x01");
                                }

                                // The PASS description is written after the comparison so that a
                                // failing code keeps its failure text.
                                if (qITest2.TestResult == TestResult.PASS)
                                    qITest2.UpdateTestDesc("Error code set to 0x01");

                                qITest.AddTest(qITest2);
                            }
                            else
                            {
                                qITest1.UpdateTestResult(TestResult.FAIL);
                                qITest1.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                                qITest.AddTest(qITest1);
                                
                            }
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.FAIL);
                            qITest1.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                            qITest.AddTest(qITest1);
                           
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Failed_AbortedTest);
                        qITest1.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                        qITest.AddTest(qITest1);
                        
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed; sub-tests already added to qITest stay,
                    // and any not yet added are missing.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                }
                return bResult;
            }

            /// <summary>
            /// Builds a status message with no elements and value 0x01, which ExecuteTestcase hands
            /// to waitforvalidMsgs.
            /// </summary>
            public StatusMessage AddStatusMsgs ()
            {
                List<StatusMessageElement> statusdata = new List<StatusMessageElement>();

                return new StatusMessage(statusdata, 0x01);
            }
        }
    }

}
