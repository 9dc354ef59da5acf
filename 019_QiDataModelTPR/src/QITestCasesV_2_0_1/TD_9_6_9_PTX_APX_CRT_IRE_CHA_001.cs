/*
 * Checks that a power transmitter answers an authentication CHALLENGE with an ERROR response
 * carrying error code 1. ExecuteTestcase first confirms authentication support, from configuration
 * or by asking the operator. Between Start_Service and Stop_Service it drives the tester through a
 * coil power cycle and stores the captured messages as a QIvalidationhelper. ValidateTest() runs
 * afterwards and hands the first capture to the two-argument overload. That overload reads the
 * authentication messages held by the shared stream service and adds sub-results to the case's
 * result object. The QI_TesterCommCfg instance from GetTesterCommCfgObject carries the tester and
 * stream state between the two phases.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_6_9_PTX_APX_CRT_IRE_CHA_001 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per completed capture; ValidateTest() treats an
        /// empty list as a failed or skipped run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TD_9_6_9_PTX_APX_CRT_IRE_CHA_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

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

        public bool ExecuteTestcase()
        {
            bool bTestResult = false;
            bool bIsAuthSupport = false;
            // When the configured flag is set, the prompt is skipped. Otherwise only a Yes from
            // the operator runs the case, and any other answer leads to the NotTested branch.
            bIsAuthSupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult result = DialogResult.None;
            if (!bIsAuthSupport)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                {
                    bIsAuthSupport = true;
                }
            }
            if (bIsAuthSupport)
            {
                // Stop_Service below runs after the selection check whether or not the case is
                // selected; an unselected case adds no helper.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The slot defaults to 2 and becomes 3 only when QIHelper.DUTslotNumber is 4;
                    // for example 0 or 1 leave it at 2. Both branches pass it to the
                    // authentication field configuration.
                    int DUTslotNumber = 2;
                    if (QIHelper.DUTslotNumber != 0)
                    {
                        if (QIHelper.DUTslotNumber == 4)
                            DUTslotNumber = 3;
                    }

                    // TPT mode uses the APX coil with the MPP start and the V2_0 authentication
                    // configuration. Other modes use the IRE coil with the V1_3 start and the
                    // plain configuration call.
                    if (FWAppObj.FWHost.AppMode == AppModule.TPT)
                    {
                        CoilType coil = CoilType.APX_Coil;
                        ObjComm.startTestCase_MPP(TestCaseEnum.TD_9_6_9_PTX_APX_CRT_IRE_CHA_001, coil, MPP_TestCase_Phase.APX_CRT_ACQ, true, true, null, 0, 0, false, true, -1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Challenge_V2_0, DUTslotNumber);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The PowerParkTX coil is switched off before the test coil is switched
                        // on; the following wait gathers the messages from that power-up.
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.ON, coil, true, true, false);
                        // Here the wait is given an empty Failure-type status message. What
                        // Getupdatedmsgs returns is stored with Subject_A and the coil that was
                        // used.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), MessageType.Failure));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, coil));
                    }
                    else
                    {
                        //Position Power Receiver
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.IRE_Coil, false);
                        //Tx Start test Case
                        ObjComm.StartTestCase_V_1_3(TestCaseEnum.TD_9_6_9_PTX_APX_CRT_IRE_CHA_001, CoilType.IRE_Coil, SectionID.SECTION_9_6_9, false, true, null, false, -1, true, 0, false, false, 1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Challenge, DUTslotNumber);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PowerParkTX, true, true, false);
                        // WaitFor(500) separates switching the park coil off from switching the
                        // IRE coil on.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ON, CoilType.IRE_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subject_A, CoilType.IRE_Coil));
                        // Caching is turned off again only after the captured messages are stored
                        // in a helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }

                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            else
            {
                //Skip message
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                // Leaving the result NotTested keeps ValidateTest() from turning the empty capture
                // into Error.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            return bTestResult;
        }

        public bool ValidateTest()
        {
            bool bTestResult = false;
            // Only the first helper is passed on. The overload adds its sub-results, and the
            // aggregate result is then submitted again through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                bTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture, a case already marked NotTested, such as one skipped for
                // lacking authentication support, keeps that result; any other result becomes
                // Error.
                if (testCase.TestResultObject.TestResult != TestResult.NotTested)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return bTestResult;
        }

        /// <summary>
        /// Verify PTx responds with an error to the CHALLENGE
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestResult = false;
            // Sub-results are numbered 1 and 2; the error-code check is added only when the reply
            // is an ERROR.
            QITestResult qITest_ChallengeResponseError = new QITestResult("Verify Response of CHALLENGE", 1);
            QITestResult qITest_ErrorCode = new QITestResult("Verify ERROR CODE", 2);

            try
            {
                List<AuthMsg> qIAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first CHALLENGE request in the stream service's authentication list.
                // If there is none, the tester side is reported with Error.
                AuthMsg Challenge = qIAuthMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE_Request);
                if (Challenge != null)
                {
                    // GetAuthMsgResponse pairs the request with its reply. A missing reply and a
                    // reply of another type are both reported as NotTested with the same text.
                    AuthMsg response = ObjComm.objhelper.GetAuthMsgResponse(qIAuthMsgs, Challenge);
                    if (response != null)
                    {
                        if (response.AuthMsgType == AuthenticationMsgType.ERROR_Response)
                        {
                            qITest_ChallengeResponseError.UpdateTestResult(TestResult.PASS);
                            qITest_ChallengeResponseError.UpdateTestDesc("PTx initiated Error response for CHALLENGE", -1);
                            qITest.AddTest(qITest_ChallengeResponseError, true);

                            //Validate Error Code
                            qITest_ErrorCode.UpdateTestResult(TestResult.PASS);
                            // The error code starts as PASS and drops to NotTested unless the
                            // decoded value is exactly 1; a decoded 2, for example, gives the "not
                            // set to 0x01" text.
                            double dErrorCode = response.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal;
                            if (dErrorCode != 1)
                            {
                                qITest_ErrorCode.TestResult = TestResult.NotTested;
                                qITest_ErrorCode.UpdateTestDesc("Error code not set to 0x01", -1);
                            }
                            if (qITest_ErrorCode.TestResult == TestResult.PASS)
                                qITest_ErrorCode.UpdateTestDesc("Error code set to 0x01", -1);

                            qITest.AddTest(qITest_ErrorCode, true);
                        }
                        else
                        {
                            qITest_ChallengeResponseError.UpdateTestResult(TestResult.NotTested);
                            qITest_ChallengeResponseError.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                            qITest.AddTest(qITest_ChallengeResponseError, true);
                        }
                    }
                    else
                    {
                        qITest_ChallengeResponseError.UpdateTestResult(TestResult.NotTested);
                        qITest_ChallengeResponseError.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                        qITest.AddTest(qITest_ChallengeResponseError, true);
                    }
                }
                else
                {
                    qITest_ChallengeResponseError.UpdateTestResult(TestResult.Error);
                    qITest_ChallengeResponseError.UpdateTestDesc("Tester unable to initiate CHALLENGE", -1);
                    qITest.AddTest(qITest_ChallengeResponseError, true);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions only reach the file logger; sub-results added before the throw stay
                // on the result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileLogger, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bTestResult;
        }
        /// <summary>
        /// Builds an empty Success-type status message for the wait in the non-TPT branch.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, MessageType.Success);
        }

    }
}
