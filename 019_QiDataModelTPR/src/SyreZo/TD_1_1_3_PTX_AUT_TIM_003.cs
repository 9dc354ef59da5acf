/*
 * Runs an authentication timing test on the primary coil and grades the capture. ExecuteTestcase
 * opens the service and, only when the case is selected, drives the tester. It then waits for
 * messages and stores them as a QIvalidationhelper. ValidateTest() must run afterwards: it passes
 * the first stored helper to the overload. The overload pairs the CHALLENGE with its reply from
 * the stream's authentication list, checks the protocol version, and times two intervals measured
 * from the end of the ADC indication. Up to three steps are recorded on the test result.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.SyreZo
{
    /// <summary>
    /// An instance keeps the tester connection, the test case the caller assigns and the captures
    /// made by ExecuteTestcase, so both entry points must run on the same instance.
    /// </summary>
    public class TD_1_1_3_PTX_AUT_TIM_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run, but ValidateTest only ever reads index
        /// 0, so repeated runs on one instance do not change the grading.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Props
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, since both dereference it with
        /// no null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #region Public methods

        public TD_1_1_3_PTX_AUT_TIM_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool r = false;
            // The service is started before the selection check and stopped afterwards either way,
            // so an unselected case still opens and closes it but captures nothing.
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region TD_1_1_3_PTX_AUT_TIM_003
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PrimaryCoil);
                // The case is started under a combined ID that covers several timing items, on the
                // primary coil chosen just above.
                ObjComm.StartTestCase_V_1_3((int)TPRTestCaseIDs.TD_1_1_3_PTA_017_AUT_TIM_001_AUT_TIM_005_AUT_TIM_006_AUT_TIM_007_AUT_TIM_008_AUT_TIM_009_AUT_TIM_010_AUT_TIM_011_AUT_TIM_012_AUT_TIM_013_AUT_TIM_014_AUT_TIM_015_AUT_TIM_16_AUT_TIM_23, CoilType.PrimaryCoil);

                ObjComm.Pol_UserInteractions(TestAction.WaitforPowerTxInApplicationMode, CoilType.ReferenceCoil);


                // A fixed 500 ms pause between reaching application mode and the authentication
                // wait.
                ObjComm.WaitFor(500);


                //Delay to initate the Challenge
                ObjComm.Pol_UserInteractions(TestAction.Wait_in_PTU_Authentication, CoilType.PrimaryCoil);

                // Blocks until the capture meets the wait criteria, with 30, the ten-minute delay
                // and the framework's update count as arguments and the empty status list from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The messages from this run become the helper whose qIMsgs list the timing checks
                // search for ADC indications and AUTH_FC.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransmitter, CoilType.PrimaryCoil));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return r;
        }

        /// <summary>
        /// Delegates to the overload only when a capture exists and then re-applies the overall
        /// result that the steps left on TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool r = false;
            if (qIvalidationhelpers.Count > 0)
            {
                r = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // With no capture, any result other than PASS becomes INCONCLUSIVE with a rerun
                // hint; an existing PASS is left untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return r;
        }

        /// <summary>
        /// Authentication messages come from the stream service's AuthMsgList, while the ADC and
        /// AUTH_FC searches use the helper's qIMsgs. Steps are added to qITest in the order A, B,
        /// C. Each early exit leaves the later steps out, except the ADC/AUTH_FC miss, which adds B
        /// and C as inconclusive.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool r = false;
            QiDataResultsModel.QITestResult stepResultA = new QiDataResultsModel.QITestResult("Verify CHALLENGE response", 0);
            QiDataResultsModel.QITestResult stepResultB = new QiDataResultsModel.QITestResult("Verify t_ChallengeAuthReady", 1);
            QiDataResultsModel.QITestResult stepResultC = new QiDataResultsModel.QITestResult("Verify t_ChallengeAuthTimeout", 2);
            try
            {
                List<QIMsg> MatchedCapturesSet = new List<QIMsg>();

                var _QiAuthMsg = m_ObjComm.m_StrmSrv.AuthMsgList;
                // List.Find returns the first CHALLENGE only; any later challenges in the list are
                // ignored.
                var CHALLENGE = _QiAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType._0x011__CHALLENGE);
                if (CHALLENGE != null)
                {
                    var CHALLENGE_AUTH = m_ObjComm.objhelper.GetAuthMsgResponse(_QiAuthMsg, CHALLENGE);
                    if (CHALLENGE_AUTH != null)
                    {
                        var protovol = CHALLENGE_AUTH.msgElements.GetMsgElement(MsgDecodedEnum.AuthProtVersion_Global_VER).DecodedVal;
                        // Step A passes only when the decoded version equals 3; the description
                        // records the actual value in both cases.
                        if (protovol == 3)
                            stepResultA.UpdateTestResult(TestResult.PASS);
                        else
                            stepResultA.UpdateTestResult(TestResult.FAIL);
                        stepResultA.UpdateTestDesc($"Authentication protocol version in CHALLENGE is set to {protovol}");
                        qITest.AddTest(stepResultA, true);

                        // Keeps only captures lying wholly inside the exchange. For example, with
                        // CHALLENGE starting at 10.0 and CHALLENGE_AUTH stopping at 14.0, a
                        // message spanning 13.5–14.2 is excluded.
                        MatchedCapturesSet = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);
                        // If no ADC indication with value 0 lies in that window, or no AUTH_FC
                        // follows it, steps B and C are recorded as inconclusive.
                        var AdcEnd = MatchedCapturesSet.Find(x => x.msgType == MsgType.ADC_INDICATION && x.iMsgElements[0].DecodedVal == 0);
                        // Only an AUTH_FC starting strictly after the ADC end counts; one with an
                        // equal start time is not matched.
                        var auth_FC = AdcEnd == null ? null : MatchedCapturesSet.Find(x => x.dStartTime > AdcEnd.dStartTime && x.msgType == MsgType.AUTH_FC);
                        if (AdcEnd == null || auth_FC == null)
                        {
                            stepResultB.UpdateTestResult(TestResult.INCONCLUSIVE);
                            stepResultB.UpdateTestDesc("End of ADC indication or AUTH_FC message not found after CHALLENGE");
                            qITest.AddTest(stepResultB, true);
                            stepResultC.UpdateTestResult(TestResult.INCONCLUSIVE);
                            stepResultC.UpdateTestDesc("End of ADC indication or AUTH_FC message not found after CHALLENGE");
                            qITest.AddTest(stepResultC, true);
                            // Leaves before the timing arithmetic, which would otherwise
                            // dereference the missing messages.
                            return r;
                        }
                        // For example, ADC end at 10.0 s and AUTH_FC at 11.5 s give 1.5 s, which
                        // is below 3, so step B passes; 3.0 exactly fails.
                        var response_time = auth_FC.dStartTime - AdcEnd.dStartTime;
                        if (response_time < 3)
                            stepResultB.UpdateTestResult(TestResult.PASS);
                        else
                            stepResultB.UpdateTestResult(TestResult.FAIL);
                        stepResultB.UpdateTestDesc("Measured t_ChallengeAuthReady is " + StaticHelpers.FormatTime(response_time, Units.SECONDS));
                        qITest.AddTest(stepResultB, true);

                        // Measured from the same ADC end to the CHALLENGE stop time. For example,
                        // 10.0 s and 12.0 s give 2.0 s, under the limit of 23.
                        response_time = CHALLENGE.dStopTime - AdcEnd.dStartTime;
                        if (response_time < 23)
                            stepResultC.UpdateTestResult(TestResult.PASS);
                        else
                            stepResultC.UpdateTestResult(TestResult.FAIL);
                        stepResultC.UpdateTestDesc("Measured t_ChallengeAuthTimeout is " + StaticHelpers.FormatTime(response_time, Units.SECONDS));
                        qITest.AddTest(stepResultC, true);


                    }
                    else
                    {
                        // With no paired reply only step A is recorded, as inconclusive; B and C
                        // are not added.
                        stepResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                        stepResultA.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");
                        qITest.AddTest(stepResultA, true);
                    }
                }
                else
                {
                    stepResultA.UpdateTestResult(TestResult.INCONCLUSIVE);
                    stepResultA.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(stepResultA, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the case name. Steps already added to qITest
                // remain, and the method still returns r.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return r;
        }
        /// <summary>
        /// Returns an empty element list with 1, which ExecuteTestcase hands to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>()
                {
                };
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion

    }
}
