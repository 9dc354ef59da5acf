/*
 * Captures an authentication exchange in which the tester sends the PTx a CHALLENGE, with the
 * authentication header certificate index field set to 3 and StartTestCase_V_1_3 given 2 as its
 * last argument. It then checks that the PTx answers with an ERROR whose individual error field is
 * 0x01. ExecuteTestcase opens and closes the tester service on every call, but it drives power and
 * stores a message snapshot only for a selected case. ValidateTest relies on that snapshot list:
 * it runs the detailed check only when the list holds a snapshot, and otherwise reports the case
 * as aborted unless it already passed. The detailed check reads its messages from ObjComm's stream
 * service.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;



namespace QiDataModelTPR
{
    namespace SyreZo
    {
        public class TD_1_1_3_PTX_APX_CRT_IRE_CHA_002 : iTestCase
        {
            private QI_TesterCommCfg m_ObjComm = null;
            public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            private QiDataResultsModel.TestCaseDetails testObj = null;

            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

            /// <summary>
            /// Filled by ExecuteTestcase with at most one helper per run; ValidateTest looks only
            /// at index 0.
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            private List<QIvalidationhelper> _qivalidation = null;

            public TD_1_1_3_PTX_APX_CRT_IRE_CHA_002 ()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase ()
            {
                bool testCaseResult = false;

               // Started before the selection test so that the Stop_Service call at the end always
               // has a matching start.
               ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.SECONDARY_PTU, false);

                    ObjComm.StartTestCase_V_1_3(10, CoilType.SECONDARY_PTU, SectionID.AUTHENTICATION_STAGE_COMMAND, false, true,
                                     null, false, -1, true, 0, false,
                                     false, 2);
                     // Field configuration and caching come after StartTestCase_V_1_3 and before
                     // POWER_START, so both apply to the exchange captured below.
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_HEADER_CERT_INDEX, 3);
                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                     // The power sequence is: start on PRIMARY, WaitFor(500), stop on
                     // SECONDARY_PTU; waitforvalidMsgs then gets the ten-minute timing parameter
                     // and the empty status message.
                     ObjComm.Pol_UserInteractions(TestAction.POWER_START, CoilType.PRIMARY, true);
                     ObjComm.WaitFor(500);
                     ObjComm.Pol_UserInteractions(TestAction.POWER_STOP, CoilType.SECONDARY_PTU, true);
                     ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                     // Getupdatedmsgs is read after the wait and before caching is turned off, so
                     // the snapshot covers the whole capture.
                     qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMPULSORY, CoilType.SECONDARY_PTU));

                     ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                // Never set to true here; the verdict comes from ValidateTest.
                return testCaseResult;
            }

            public bool ValidateTest ()
            {
                bool success = false;
                // With a snapshot, the sub-tests are added to the case's result object, whose own
                // TestResult is then passed back through UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // With no snapshot, a PASS already present survives; anything else becomes
                    // Failed_AbortedTest.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Failed_AbortedTest);
                        testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete messages, Verify the setup and rerun"));
                    }
                }
                return success;
            }

            /// <summary>
            /// Finds the first AUTH_CHALLENGE and, through GetAuthMsgResponse, its reply. An ERROR
            /// reply yields two sub-tests, one for the response and one for the error code. A
            /// non-ERROR reply or no reply yields sub-test 1 as FAIL. No CHALLENGE yields
            /// Failed_AbortedTest. bResult stays false, so only qITest carries the outcome.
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
                                // For example, a decoded INDIVIDUAL_ERR_AUTH_IX of 0x01 keeps
                                // sub-test 2 at PASS, while any other value sets FAIL by direct
                                // assignment and writes the failure text.
                                if (Rcvdmsg.msgElements.GetMsgElement(MsgDecodedEnum.INDIVIDUAL_ERR_AUTH_IX).DecodedVal != 0x01)
                                {
                                    qITest2.TestResult = TestResult.FAIL;
                                    qITest2.UpdateTestDesc("Error code not set to 0x01");
                                }

                                // Reached on both outcomes; the PASS text is added only when no
                                // failure was recorded above.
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
                    // The exception is logged and not rethrown; qITest keeps whatever sub-tests
                    // were added before it.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                }
                return bResult;

            }


            /// <summary>
            /// An empty element list with value 0x01, passed to waitforvalidMsgs as the status
            /// message.
            /// </summary>
            public StatusMessage AddStatusMsgs ()
            {
                List<StatusMessageElement> statusdata = new List<StatusMessageElement>();

                return new StatusMessage(statusdata, 0x01);
            }
        }
    }

}
