/*
 * Times the DIGESTS authentication exchange on coil L19 and checks the protocol version carried in
 * the response. ExecuteTestcase enables caching, triggers the digest request, waits for messages,
 * stores the captured QI messages in one validation helper and then disables caching. The
 * parameterless ValidateTest needs that helper and calls the overload. The overload takes the
 * request and response from the shared authentication message list and the timing messages from
 * the helper. Up to three sub tests result: version, t_DigestReady and t_DigestTimeout. Both
 * timing values are measured from the same start message.
 */
using System;
using System.Collections.Generic;
using TelroTraTPR;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_1_PTX_AUT_TIM_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_1_1_PTX_AUT_TIM_001()
        {
            // Both fields are filled here. The caller must still assign testCase before
            // ExecuteTestcase or ValidateTest runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started on every call, selected or not, and Stop_Service below always
            // runs.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Set local digest to test case coil so that the correct message is expected during DIGESTS process
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilL19, false);

                // Start Test Case
                ObjComm.StartTestCase_V_1_3((int)TestCaseList.TimingOf_PTx_AUT_001, CoilType.CoilL19, SectionID.P1_1_1);
                
                // Turm on Tester
                ObjComm.Pol_UserInteractions(TestAction.TesterON, CoilType.CoilL15);
                
                // Enable Caching
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                
                // Wait for steady state
                ObjComm.WaitFor(500); 
                
                // Request Authentication
                ObjComm.Pol_UserInteractions(TestAction.DigestsInit, CoilType.CoilL19);

                // Waits with the ten-minute limit and the empty status message from AddStatusMsgs.
                // The messages captured here become the helper's qIMsgs used for timing.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // prepare the validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest133, CoilType.CoilL19));

                // Caching is switched off only on the selected path, after the helper holds the
                // captured messages.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        //Verify the Test
        public bool ValidateTest()
        {
            bool result = false;
            // Only the first stored helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the test result object already holds, after the overload
                // has added its sub tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A result already at PASS is kept. Anything else becomes TEST_EXCEPTION with a
                // rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        /// <summary>
        /// Always returns false. A missing start or ready message marks both timing sub tests as
        /// exceptions.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            // The indices 0, 1 and 2 fix the order of the version and timing sub tests.
            var qiSubTest0 = new QITestResult("Verify DIGESTS response", 0);
            var qiSubTest150 = new QITestResult("Verify t_DigestReady", 1);
            var qiSubTest151 = new QITestResult("Verify t_DigestTimeout", 2);
            try
            {
                List<QIMsg> matchingsMsgs = new List<QIMsg>();

                // Verify that PTx sends GET_DIGESTS_RESP
                List<AuthMsg> m_AuthMessages = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first DIGESTS_REQ is used. Its start time also opens the timing window
                // below.
                var getDigestMsg = m_AuthMessages.Find(msg => msg.AuthMsgType == AuthenticationMsgType.DIGESTS_REQ);
                if (getDigestMsg != null)
                {
                    var digest = ObjComm.objhelper.GetAuthMsgResponse(m_AuthMessages, getDigestMsg);
                    if (digest != null)
                    {
                        // The decoded protocol version from the response. Only a value of 1
                        // passes.
                        var AuthVersion = digest.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Protocol_Version).DecodedVal;

                        if (AuthVersion == 1)
                            qiSubTest0.UpdateTestResult(TestResult.PASS);
                        else
                            qiSubTest0.UpdateTestResult(TestResult.FAIL);

                        qiSubTest0.UpdateTestDesc(string.Format("Authentication protocol version in DIGESTS is set to {0}", AuthVersion));

                        qITest.AddTest(qiSubTest0, true);

                        // Keeps only messages lying fully inside the exchange, starting no earlier
                        // than the request and stopping no later than the response.
                        matchingsMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= getDigestMsg.dStartTime && x.dStopTime <= digest.dStopTime);

                        // The start marker is the first CA_DIGESTS_REQ in the window whose first
                        // decoded element is 0. An empty element list throws here, and the catch
                        // below only logs it.
                        var digestsStart = matchingsMsgs.Find(x => x.msgType == MsgType.CA_DIGESTS_REQ && x.iMsgElements[0].DecodedVal == 0);

                        // Verify t_DigestReady Time
                        var digestReady = digestsStart == null ? null : matchingsMsgs.Find(x => x.dStartTime > digestsStart.dStartTime && (int)x.msgType == 43775);
                        // The early return also skips the timeout measurement, even though the
                        // response itself was found.
                        if (digestsStart == null || digestReady == null)
                        {
                            qiSubTest150.UpdateTestResult(TestResult.TEST_EXCEPTION);
                            qiSubTest150.UpdateTestDesc("DIGESTS start or ready message not found in the capture");
                            qITest.AddTest(qiSubTest150, true);
                            qiSubTest151.UpdateTestResult(TestResult.TEST_EXCEPTION);
                            qiSubTest151.UpdateTestDesc("DIGESTS start or ready message not found in the capture");
                            qITest.AddTest(qiSubTest151, true);
                            return result;
                        }
                        // Measured from the start of one marker to the start of the other. For
                        // example, starts at 10.0 and 12.5 give 2.5, which is below 3 and passes.
                        var t_DigestReady = digestReady.dStartTime - digestsStart.dStartTime;

                        if (t_DigestReady < 3)
                            qiSubTest150.UpdateTestResult(TestResult.PASS);
                        else
                            qiSubTest150.UpdateTestResult(TestResult.FAIL);

                        qiSubTest150.UpdateTestDesc("Measured t_DigestReady is " + StaticHelpers.FormatTime(t_DigestReady, Units.MILLI));

                        qITest.AddTest(qiSubTest150, true);

                        // Verify t_DigestTimeout Time
                        var t_DigestTimeout = digest.dStopTime - digestsStart.dStartTime;
                        // This span runs from the start marker's start to the response's stop, so
                        // it covers the whole response. For example, 10.0 to 50.0 gives 40, which
                        // is below 43 and passes.
                        if (t_DigestTimeout < 43)
                            qiSubTest151.UpdateTestResult(TestResult.PASS);
                        else
                            qiSubTest151.UpdateTestResult(TestResult.FAIL);
                        qiSubTest151.UpdateTestDesc("Measured t_DigestTimeout is " + StaticHelpers.FormatTime(t_DigestTimeout, Units.MILLI));
                        qITest.AddTest(qiSubTest151, true);
                    }
                    else
                    {
                        // Without a response only the version sub test is reported, and the two
                        // timing sub tests are never added.
                        qiSubTest0.UpdateTestResult(TestResult.TEST_EXCEPTION);
                        qiSubTest0.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        qITest.AddTest(qiSubTest0, true);
                    }
                }
                else
                {
                    // No request was captured, so only the version sub test is reported, as an
                    // exception.
                    qiSubTest0.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    qiSubTest0.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(qiSubTest0, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. Sub tests added before the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugError, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// Add new messages here so itwill disp;ay the user to ai=ct upon
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The element list is empty, so waitforvalidMsgs receives a status message with no
            // elements.
            List<StatusMessageElement> _statusMessageElement = new List<StatusMessageElement>();
            return new StatusMessage(_statusMessageElement, 1);
        }

    }
}
