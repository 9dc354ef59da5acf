/*
 * Captures an authentication session in which the tester sets AUTH_POWER_MIN to 64,
 * AUTH_HEADER_VERSION to 3 and AUTH_PRODUCT_CERT_BNDL_SIZE to 0, then checks whether the PTx
 * answered GET_CERTIFICATE with an ERROR. ExecuteTestcase opens the tester service, and for a
 * selected case only it configures the coil and fields, cycles power, waits for messages and
 * stores a snapshot. The parameterless ValidateTest runs the detailed check only when that
 * snapshot exists, and the check reads messages from ObjComm's stream service. The detailed check
 * always adds exactly one sub-test unless an exception interrupts it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR
{
    namespace SyreZo
    {
        public class TD_1_1_3_PTX_APX_CRT_xxx_xx2 : iTestCase
        {
            private QI_TesterCommCfg m_ObjComm = null;
            public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
            private QiDataResultsModel.TestCaseDetails testObj = null;

            public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

            /// <summary>
            /// Holds the snapshot from a selected run; an empty list makes ValidateTest report an
            /// aborted capture.
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
            private List<QIvalidationhelper> _qivalidation = null;

            public TD_1_1_3_PTX_APX_CRT_xxx_xx2 ()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase ()
            {
                bool testCaseResult = false;

                // Opened for every case, selected or not, and closed by Stop_Service at the end.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.SECONDARY_PTU, false);

                    // StartTestCase_V_1_3 gets 12 as its first argument and -1 as its last; the
                    // three field settings follow it and precede POWER_START.
                    ObjComm.StartTestCase_V_1_3(12, CoilType.SECONDARY_PTU, SectionID.AUTHENTICATION_STAGE_COMMAND, false, true,
                                                         null, false, -1, true, 0, false,
                                                         false, -1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_POWER_MIN, 64);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_HEADER_VERSION, 3);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AUTH_PRODUCT_CERT_BNDL_SIZE, 0);
                    
                    // The sequence is POWER_START on PRIMARY, WaitFor(500), POWER_STOP on
                    // SECONDARY_PTU, then waitforvalidMsgs with the ten-minute timing parameter.
                    ObjComm.Pol_UserInteractions(TestAction.POWER_START, CoilType.PRIMARY, true);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.POWER_STOP, CoilType.SECONDARY_PTU, true);
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Added only after the wait, so the helper's snapshot holds the messages from
                    // this exchange.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMPULSORY, CoilType.SECONDARY_PTU));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                // Not assigned here; callers get false and the verdict is formed in ValidateTest.
                return testCaseResult;
            }

            public bool ValidateTest ()
            {
                bool success = false;
                // With a snapshot, the detailed check adds its sub-test to the case's result
                // object before that object's TestResult is passed back through UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // No snapshot and no prior PASS marks the case Failed_AbortedTest.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Failed_AbortedTest);
                        testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete messages, Verify the setup and rerun"));
                    }
                }
                return success;
            }

            /// <summary>
            /// Grades the PTx's answer to the first AUTH_GET_CERTIFICATE found in the stream's
            /// AuthMsgList. PASS needs an ERROR, and a missing ERROR gives FAIL. A missing
            /// GET_CERTIFICATE gives Failed_AbortedTest. bResult is never set, so the verdict is
            /// carried by qITest.
            /// </summary>
            public bool ValidateTest (QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                #region  "Variable declaration"

                bool bResult = false;
                QiDataResultsModel.QITestResult qITest1 = new QiDataResultsModel.QITestResult("Verify Response of GET_CERTIFICATE", 1);
                

                #endregion

                try
                {
                    List<AuthMsg> AuthEventList = ObjComm.m_StrmSrv.AuthMsgList;

                    AuthMsg GetCertificate = AuthEventList.Find(x => x.AuthMsgType == AuthenticationMsgType.AUTH_GET_CERTIFICATE);
                    if (GetCertificate != null)
                    {
                        // Two conditions must both hold for PASS: some ERROR must start later than
                        // the GET_CERTIFICATE by dStartTime, and the reply GetAuthMsgResponse
                        // pairs with the GET_CERTIFICATE must itself be an ERROR; for example, a
                        // later ERROR that is not returned as that reply still gives FAIL.
                        AuthMsg Rcvdmsg = AuthEventList.Find(x => x.AuthMsgType == AuthenticationMsgType.AUTH_ERROR && x.dStartTime > GetCertificate.dStartTime);
                        
                        if (Rcvdmsg != null)
                        {
                            AuthMsg resp_msg = ObjComm.objhelper.GetAuthMsgResponse(AuthEventList, GetCertificate);
                            if (resp_msg != null && resp_msg.AuthMsgType == AuthenticationMsgType.AUTH_ERROR)
                            {
                                qITest1.UpdateTestDesc(string.Format("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request"));
                                qITest1.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qITest1.UpdateTestDesc(string.Format("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request"));
                                qITest1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            qITest1.UpdateTestDesc(string.Format("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request"));
                            qITest1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Failed_AbortedTest);
                        qITest1.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                    }

                    // Added once after all branches, so qITest receives exactly one sub-test on
                    // every path that does not throw.
                    qITest.AddTest(qITest1);
                                       
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed; if one occurs before this point, no
                    // sub-test is added.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                }
                return bResult;
            }

            /// <summary>
            /// Supplies waitforvalidMsgs with a status message that has no elements and value 0x01.
            /// </summary>
            public StatusMessage AddStatusMsgs ()
            {
                List<StatusMessageElement> statusdata = new List<StatusMessageElement>();

                return new StatusMessage(statusdata, 0x01);
            }
        }
    }

}
