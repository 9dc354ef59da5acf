/*
 * Runs a DIGESTS authentication exchange on coil L19 and checks that the PTx answer is exactly two
 * bytes long. ExecuteTestcase must run first. Between Start_Service and Stop_Service it configures
 * the tester, triggers the digest request, waits for messages and stores one validation helper.
 * The parameterless ValidateTest needs that list to be non-empty and then delegates to the
 * two-argument overload, which reads the authentication messages held by the shared stream
 * service. ExecuteTestcase and both ValidateTest methods return false on every path, so outcomes
 * are read from the test result objects rather than from return values.
 */
using System;
using System.Collections.Generic;
using TelroTraTPR;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_1_PTX_APX_DIG_SRM_004 : iTestCase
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
        public TD_1_1_1_PTX_APX_DIG_SRM_004()
        {
            // Both fields are filled here so the other methods can use them without null checks.
            // The caller must still assign testCase before ExecuteTestcase or ValidateTest runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started on every call, selected or not, and the Stop_Service call at
            // the end balances it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            // An unselected case skips all tester work, so no validation helper is stored and
            // ValidateTest later takes its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Set local digest to test case coil so that the correct message is expected during DIGESTS process
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilL19, false);

                // Start Test Case
                ObjComm.StartTestCase_V_1_3((int)TestCaseList.ComplianceOf_APX_DIG_SRM_004, CoilType.CoilL19, SectionID.P1_1_1);

                // Turm on Tester
                ObjComm.Pol_UserInteractions(TestAction.TesterON, CoilType.CoilL15);

                // Enable Caching
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                // Disable Slot mask before initiating Get Base Identification to identify the resonance
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(ApxPra.SlotMask.DisableFOD);

                // Wait for steady state
                ObjComm.WaitFor(500);

                // Request Authentication
                ObjComm.Pol_UserInteractions(TestAction.DigestsInit, CoilType.CoilL19);

                // Waits for valid messages, with the ten-minute delay as its limit, the current
                // update count and the empty status message from AddStatusMsgs. The messages
                // captured here are the ones Getupdatedmsgs hands to the helper on the next line.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // prepare the validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest133, CoilType.CoilL19));

                // Caching was switched on before the digest request and is switched off again only
                // on the selected path, after the messages are stored.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        //Verify the Test
        public bool ValidateTest()
        {
            bool result = false;
            // The list is filled only by the selected path of ExecuteTestcase, and only its first
            // entry is used.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the test result object already holds, after the overload
                // has added its sub test to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A result already at PASS is kept. Any other result becomes TEST_EXCEPTION with a
                // rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            // The single sub test, numbered 1, is created up front and added to qITest on every
            // path that does not throw.
            var qiSubTest = new QITestResult("Verify DIGESTS response", 1);
            try
            {
                // Verify that PTx sends a DIGESTS response of two bytes
                List<AuthMsg> m_AuthMessages = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first DIGESTS_REQ in the list is used, even if the exchange was
                // repeated.
                var getDigestMsg = m_AuthMessages.Find(msg => msg.AuthMsgType == AuthenticationMsgType.DIGESTS_REQ);
                if (getDigestMsg != null)
                {
                    // Pairs the request with its response from the same list. A null result means
                    // no response was found.
                    var digest = ObjComm.objhelper.GetAuthMsgResponse(m_AuthMessages, getDigestMsg);
                    if (digest != null)
                    {
                        // The payload must hold exactly two bytes to pass. A payload of one or
                        // three bytes fails.
                        if (digest.Payload.Count == 2)
                        {
                            qiSubTest.UpdateTestResult(TestResult.PASS);
                            qiSubTest.UpdateTestDesc("DIGESTS authnetication response consists of two bytes only");
                        }
                        else
                        {
                            qiSubTest.UpdateTestResult(TestResult.FAIL);
                            qiSubTest.UpdateTestDesc("DIGESTS authnetication response doest not consists of two bytes");
                        }
                        qITest.AddTest(qiSubTest, true);
                    }
                    else
                    {
                        qiSubTest.UpdateTestResult(TestResult.TEST_EXCEPTION);
                        qiSubTest.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        qITest.AddTest(qiSubTest, true);
                    }
                }
                else
                {
                    qiSubTest.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    qiSubTest.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(qiSubTest, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. qITest keeps whatever was added before the throw,
                // and false is still returned.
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
