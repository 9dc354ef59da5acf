/*
 * Runs and judges one authentication timing test against the power transmitter. It decides whether
 * authentication applies, drives the tester through a coil swap to capture a message trace, checks
 * the protocol version in the CHALLENGE response, and measures the gap between an end message and
 * the following AUTH_REQ. ExecuteTestcase must run first because it fills qIvalidationhelpers.
 * ValidateTest then reads the first helper together with the tester's stream-service
 * authentication list and adds sub-results to the test's result object. Both public entry points
 * return false on every path shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LordeLix;
using QiDataResultsModel;
using TelroTraTPR;
using AppFrameWork;
using System.Windows.Forms;
using System.Windows;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// testCase must be assigned before either ExecuteTestcase or ValidateTest runs, since both
    /// dereference it without a null check.
    /// </summary>
    public class TD_9_7_6_PTX_APX_TIM_006 : iTestCase
    {
        #region Properties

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
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion
        #region Fields

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constuctor

        public TD_9_7_6_PTX_APX_TIM_006()
        {

            // The constructor fetches the tester communication object itself, so ObjComm has a
            // value even if no caller assigns one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty. ExecuteTestcase appends at most one helper per run, and ValidateTest
            // reads only index 0.
            _qivalidation = new List<QIvalidationhelper>();

        }


        #endregion

        #region Public Methods

        public bool ExecuteTestcase()
        {
            bool isAbort = false;
            // A configured true skips the operator prompt. When it is false, answering Yes still
            // enables the test; any other answer leaves it disabled, and the test is marked FAIL
            // in the else branch below.
            bool auth = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult _result = DialogResult.None;

            if (!auth)
            {
                _result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true);
                if (_result == DialogResult.Yes)
                    auth = true;
            }
            if (auth)
            {

                // The service starts before the selection check, so it runs even for an unselected
                // test. It is always paired with the Stop_Service call at the end of this branch.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)MsgHandlerType.RESPONSE);
                if (testCase.TestResultObject.m_IsSelected)
                {

                    // MPP mode uses test case 21 with the adaptive custom coil, a 300 wait limit
                    // and an empty status message built inline. Other modes use test case 17 in
                    // the Authentication section with the A11_1600G2 coil and the ten-minute
                    // delay.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType df = CoilType.CUSTOM_TPR_ADAPTIVE;
                        ObjComm.startTestCase_MPP(21, df, MPP_TestCase_Phase.MPP_Invalid, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.REPLACE, CoilType.CUSTOM_TPR, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.REMOVE_START_TEST, df, true, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                        // Both branches store the trace under the A11_1600G2 compliance subtest,
                        // with the coil that was actually used, for ValidateTest to read.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A11_1600G2, df));
                    }
                    else
                    {
                        //to emulate original TPR behavior when "Successive Auth" testcase is run
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A11_1600G2, false);
                        ObjComm.StartTestCase_V_1_3(17, CoilType.A11_1600G2, SectionID.Authentication, false, true, null, false, -1, true, 00, false, false,-1);

                        ObjComm.Pol_UserInteractions(TestAction.REPLACE, CoilType.CUSTOM_TPR, true, true);
                        // Here a 500 pause separates replacing the coil from removing it and
                        // starting the test; the MPP branch has no such pause.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.REMOVE_START_TEST, CoilType.A11_1600G2, true, true);

                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A11_1600G2, CoilType.A11_1600G2));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // ValidateTest keeps this FAIL, because its empty-helper branch only overwrites
                // results that are not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication",-1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            // isAbort is never set, so this always returns false.
            return isAbort;
        }



        /// <summary>
        /// Method to validate the testcase and thereafter update the test
        /// </summary>
        /// <returns>return false if there is no failures else true</returns>
        public bool ValidateTest()
        {
            bool isAbort = false;
            if (qIvalidationhelpers.Count > 0)
            {

                // Only the first helper is validated; a single run of ExecuteTestcase adds at most
                // one.
                isAbort = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }

            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.unabletotest);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                }


            }
            return isAbort;
        }



        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isAbort = false;
            // challengeTest and ChallengeAuthReady are added to qITest only on the paths that set
            // their outcome.
            QITestResult challengeTest = new QITestResult("Verify CHALLENGE response", 0);
            QITestResult ChallengeAuthReady = new QITestResult("Verify t_ChallengeAuthReady", 1);
            QITestResult ChallengeAuthTimeOut = new QITestResult("Verify t_ChallengeAuthTimeout", 2);

            
            List<AppFrameWork.QIMsg> msgs;
            try
            {
                msgs = new List<AppFrameWork.QIMsg>();
                // Authentication exchanges come from the tester's stream service, not from
                // qIvalidationhelper. The helper's trace is used later only to locate the timing
                // messages.
                List<AuthMsg> AuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first CHALLENGE in list order, so only one challenge exchange
                // is judged even if several were captured.
                AuthMsg CHALLENGE = AuthMsgs.Find(x => (int)x.AuthMsgType == (int)AuthenticationMsgType.CHALLENGE);

                if (CHALLENGE != null)
                {
                    // The timing span runs from the first message's start to the last message's
                    // stop of the CHALLENGE. Map_TestResult_Timing is called again with the
                    // response's span once a response is found.
                    ModuleHelperTPR.Map_TestResult_Timing(challengeTest, CHALLENGE.QiMsgs.First().dStartTime, CHALLENGE.QiMsgs.Last().dStopTime);
                    AppFrameWork.AuthMsg CHALLENGE_AUTH = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgs, CHALLENGE);
                    if (CHALLENGE_AUTH != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(challengeTest, CHALLENGE_AUTH.QiMsgs.First().dStartTime, CHALLENGE_AUTH.QiMsgs.Last().dStopTime);

                        // The result is PASS only when the response's protocol version decodes to
                        // exactly 3. For example, a decoded 2 gives FAIL. Either way, the value is
                        // echoed in the description.
                        double msgdata = CHALLENGE_AUTH.msgElements.GetMsgElement(MsgDecodedEnum.AUTH_AUTHENTICATION_PROTOCOL_VERSION).DecodedVal;
                        if (msgdata == 3)
                            challengeTest.UpdateTestResult(TestResult.PASS);
                        else
                            challengeTest.UpdateTestResult(TestResult.FAIL);

                        challengeTest.UpdateTestDesc(string.Format("Authentication protocol version in CHALLENGE is set to {0}", msgdata));
                        qITest.AddTest(challengeTest);

                        // Keeps only messages lying wholly inside the window from the CHALLENGE
                        // start to the response stop. Messages overlapping either edge are
                        // dropped, so the end message and AUTH_REQ must both fall inside this
                        // window.
                        msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);
                        MsgType Msgtype = MsgType.PKT_TYPE_AUTHENTICATION;
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                            Msgtype = MsgType.MPP_ADC_END;


                        // The message type matched here is MPP_ADC_END in MPP mode and the
                        // authentication packet type otherwise, and its second element must decode
                        // to 3. If no message matches, AdcEnd is null, and the timing sub-test is
                        // reported as unable-to-test.
                        AppFrameWork.QIMsg AdcEnd = msgs.Find(x => x.msgType == Msgtype && x.iMsgElements[1].DecodedVal == 3);

                        // AUTH_REQ must start strictly after AdcEnd starts, and the first such
                        // message in trace order is taken.
                        AppFrameWork.QIMsg auth_req = AdcEnd == null ? null : msgs.Find(x => x.dStartTime > AdcEnd.dStartTime && x.msgType ==  MsgType.AUTH_REQ);  // Auth_req msg
                        if (AdcEnd == null || auth_req == null)
                        {
                            ChallengeAuthReady.UpdateTestResult(TestResult.unabletotest);
                            ChallengeAuthReady.UpdateTestDesc("Could not find the messages needed to measure t_ChallengeAuthReady");
                            qITest.AddTest(ChallengeAuthReady);
                            // This early return leaves challengeTest already added with its
                            // version result, so only the timing sub-test is reported as
                            // unable-to-test.
                            return isAbort;
                        }


                        // This is the gap from AdcEnd's stop to auth_req's start. For example, a
                        // stop at 10.0 and a start at 12.5 give 2.5, which is within the limit of
                        // 3 and passes, while a gap of 3.5 fails. A negative gap, where AUTH_REQ
                        // starts before AdcEnd stops, also passes.
                        double time = auth_req.dStartTime - AdcEnd.dStopTime;
                        if (time <= 3)
                            ChallengeAuthReady.UpdateTestResult(TestResult.PASS);
                        else
                            ChallengeAuthReady.UpdateTestResult(TestResult.FAIL);



                        ChallengeAuthReady.UpdateTestDesc("Measured t_ChallengeAuthReady is " + StaticHelpers.FormatTime(time, Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Timing(ChallengeAuthReady, AdcEnd.dStopTime, auth_req.dStartTime);

                        qITest.AddTest(ChallengeAuthReady);
                    }
                    else
                    {
                        // A CHALLENGE with no matched response ends validation here, with only
                        // challengeTest reported.
                        challengeTest.UpdateTestResult( TestResult.unabletotest);
                        challengeTest.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");
                        qITest.AddTest(challengeTest);
                    }


                }
                else
                {
                     challengeTest.UpdateTestResult( TestResult.unabletotest);
                    challengeTest.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(challengeTest);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. Sub-results already added stay on qITest,
                // and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }




            return isAbort;
        }


        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            // This status message watches no elements and uses the INFINITE iteration count. Only
            // the non-MPP branch of ExecuteTestcase uses it.
            return new StatusMessage(statusMsgElements, (int)NoOfMsgItersToSaveStatus.INFINITE);
        }
        #endregion
    }
}
