/*
 * Runs and grades one authentication timing check on a PTx. When the PTx supports authentication,
 * ExecuteTestcase drives the tester through a capture session and stores the captured Qi messages
 * in qIvalidationhelpers. ValidateTest must run afterwards: it grades the first stored capture
 * together with the authentication message list held by ObjComm.m_StrmSrv. Grading finds the
 * CHALLENGE request and its paired response and checks the response's protocol version. It then
 * times the gap from a matching ADC message to the next authentication identification message,
 * attaching each sub-result to the test case's result object.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_7_3_PTX_APX_TIM_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
		/// <summary>
		/// Gets one entry per finished capture. It stays empty when authentication is unsupported
		/// or the test case is not selected, and ValidateTest reads that as nothing captured.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;

		public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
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

        public TD_9_7_3_PTX_APX_TIM_003()
        {
            // Starts with an empty capture list so ValidateTest can test Count without a null
            // check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
			// Never set to true on any path shown; outcomes are reported through TestResultObject,
			// not through this return value.
			bool bExitFlag = false;

			// A true configuration flag skips the prompt; only a false flag makes the operator
			// answer.
			bool authSupport = QIHelper.qIConfiguration.pRx_authSupport;

			/*Ask only if the Authentication Protocol version(in field pRx_authSupport) is not set*/
			DialogResult result = DialogResult.None;
			if (!authSupport)
			{
				result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

				// Any answer other than Yes, including closing the dialog, counts as no support.
				authSupport = result == DialogResult.Yes ? true : false;
			}

			if (authSupport)
			{
				// Start_Service runs before the selection check and Stop_Service after it, so both
				// run even when the case is not selected and nothing is captured.
				ObjComm.Start_Service(testCase.TestId.ToString(), null);

				if (testCase.TestResultObject.m_IsSelected)
				{
					// MPP master mode uses the MPP bottom-right coil and a wait of 300; other
					// modes select the bottom-right dynamic coil directly and wait up to the
					// ten-minute timing parameter.
					if (FWAppObj.FWHost.AppMode == AppModule.MPPmaster)
					{
						CoilType coilGetDigest = CoilType.MPPBottomRightDynamicCoil;

						ObjComm.startTestCase_MPP(18, coilGetDigest, MPP_TestCase_Phase.Enum_ForAuthPTMD);

						// TX is stopped and then restarted on the chosen coil before waiting; this
						// StartTX call passes three extra flags that the other path leaves out.
						ObjComm.Pol_UserInteractions(TestAction.StopTX);
						ObjComm.Pol_UserInteractions(TestAction.StartTX, coilGetDigest, true, true, false);

						// The MPP wait builds its empty status message inline with 0 as the second
						// argument, while the other path uses AddStatusMsgs, which passes 1.
						ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount,
							new StatusMessage(new List<StatusMessageElement>(), 0));

						// Whatever Getupdatedmsgs returns is stored with the coil used, for
						// ValidateTest to read later.
						this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
						ComplianceSubtestEnum.NONE, coilGetDigest));
					}
					else
					{
						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BottomRightDynamicCoil, false);

						ObjComm.StartTestCase_V_1_3(17, CoilType.BottomRightDynamicCoil, SectionID.iTestComplianceSettings);

						ObjComm.Pol_UserInteractions(TestAction.StopTX);

						// A 500 pause separates StopTX from StartTX on this path only.
						ObjComm.WaitFor(500);
						ObjComm.Pol_UserInteractions(TestAction.StartTX, CoilType.BottomRightDynamicCoil);

						//need to capture QI messages till digest response is recived which may take upto 20min for typeA 
						ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, 
							ObjComm.iFWmsupdateCount, AddStatusMsgs());

						this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
						ComplianceSubtestEnum.NONE, CoilType.BottomRightDynamicCoil));
					}
				}

				ObjComm.Stop_Service(testCase.TestId.ToString());
			}
			

			else
			{
				// NONE marks the case as not applicable; ValidateTest then finds an empty capture
				// list and keeps NONE instead of switching to INCOMPLETE.
				testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
				testCase.TestResultObject.UpdateTestResult(TestResult.NONE);
			}

			return bExitFlag;
        }

        public bool ValidateTest()
        {
			bool bExitFlag = false;

			// Only the first capture is graded, even if more entries exist.
			if (qIvalidationhelpers.Count > 0)
            {
                bExitFlag = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult once
                // the sub-results have been added.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (this.testCase.TestResultObject.TestResult != TestResult.NONE)
            {
                // Reached when nothing was captured (for example the case was not selected) and
                // the result is not already NONE.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, "
                        + "Verify the setup and rerun");
            }

            return bExitFlag;
        }

        /// <summary>
        /// Adds up to two sub-results to qITest. The first is PASS only when CHALLENGE is found,
        /// its response is paired, and the response's protocol version is 3. The second is measured
        /// only once both messages were found. An exception, such as First on an empty QiMsgs list,
        /// is logged, and any sub-results already added stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
			bool bExitFlag = false;

			QITestResult qITestcase1 = new QITestResult("Verify CHALLENGE response", 0);
            QITestResult qITestcase2 = new QITestResult("Verify t_ChallengeAuthReady", 1);
            QITestResult qITestcase3 = new QITestResult("Verify t_ChallengeAuthTimeout", 2);

            try
            {
                List<QIMsg> iValidMsgs = new List<QIMsg>();

                List<AppFrameWork.AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                // List.Find returns the first CHALLENGE in list order, so a later CHALLENGE in the
                // same session is ignored.
                AppFrameWork.AuthMsg CHALLENGE = authMsgList
                    .Find(x => x.AuthMsgType == AppFrameWork.AuthenticationMsgType.CHALLENGE);

                if (CHALLENGE != null)
                {
                    // Timing is mapped for the request span here and again for the response span
                    // once the response is found.
                    ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, CHALLENGE.QiMsgs.First().dStartTime, CHALLENGE.QiMsgs.Last().dStopTime);

                    // GetAuthMsgResponse pairs the request with its response; null means no
                    // response was paired.
                    AppFrameWork.AuthMsg CHALLENGE_AUTH = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, CHALLENGE);

                    if (CHALLENGE_AUTH != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, CHALLENGE_AUTH.QiMsgs.First().dStartTime, CHALLENGE_AUTH.QiMsgs.Last().dStopTime);

                        {
                            double ProtocolVersion_CHALLENGE_AUTH = CHALLENGE_AUTH.msgElements
                                .GetMsgElement(AppFrameWork.MsgDecodedEnum.DV_Authentication_Challenge_Auth_ProtocolVer).DecodedVal;

                            // Exact comparison of the decoded value: 3 passes, and any other
                            // value, such as 2, fails.
                            if (ProtocolVersion_CHALLENGE_AUTH == 0x3)
                                qITestcase1.UpdateTestResult(TestResult.PASS);
                            else
                                qITestcase1.UpdateTestResult(TestResult.FAIL);

                            qITestcase1.UpdateTestDesc($"Authentication protocol version in CHALLENGE is set to {ProtocolVersion_CHALLENGE_AUTH}");

                            qITest.AddTest(qITestcase1);

                            // Keeps messages that start at or after the CHALLENGE start and stop
                            // at or before the response stop, so the ADC and identification
                            // searches stay inside this exchange.
                            iValidMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);

                            // Takes the first PTH05_ADC whose element at index 0 decodes to 0;
                            // this file uses that message type in every app mode.
                            QIMsg AdcEnd = iValidMsgs.Find(x => x.msgType == AppFrameWork.MsgType.PTH05_ADC && x.iMsgElements[0].DecodedVal == 0);

                            // The ternary avoids reading AdcEnd when no ADC matched; the search
                            // takes the first identification message starting strictly after the
                            // ADC start.
                            QIMsg u16_BlockType = AdcEnd == null ? null
                                : iValidMsgs.Find(x => x.dStartTime > AdcEnd.dStartTime && x.msgType == AppFrameWork.MsgType.AuthidentificationMsg);

                            if (u16_BlockType != null && AdcEnd != null)
                            {
                                // Gap from ADC stop to identification start, in the capture's time
                                // units: ADC stop 10.2 and identification start 11.7 give 1.5,
                                // which is at most 3 and passes.
                                double t_ChallengeAuthReady = u16_BlockType.dStartTime - AdcEnd.dStopTime;

                                if (t_ChallengeAuthReady <= 3)
                                    qITestcase2.UpdateTestResult(TestResult.PASS);
                                else
                                    qITestcase2.UpdateTestResult(TestResult.FAIL);
                                qITestcase2.UpdateTestDesc("Measured t_ChallengeAuthReady is " + t_ChallengeAuthReady.FormatTime(Units.MILLI));

                                ModuleHelperTPR.Map_TestResult_Timing(qITestcase2, AdcEnd.dStopTime, u16_BlockType.dStartTime);

                                qITest.AddTest(qITestcase2);
                            }
                            else
                            {
                                // A missing message gives INCOMPLETE, not FAIL, and the method
                                // still returns normally.
                                qITestcase2.UpdateTestResult(TestResult.INCOMPLETE);
                                qITestcase2.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");

                                qITest.AddTest(qITestcase2);
                            }
                        }
                    }
                    else
                    {
                        qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestcase1.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");

                        qITest.AddTest(qITestcase1);
                    }
                }
                else
                {
                    qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestcase1.UpdateTestDesc("Tester unable to initiate CHALLENGE");

                    qITest.AddTest(qITestcase1);
                }

            }
            catch (Exception e)
            {
                // Logs the test case enum, method name and exception; no sub-result is set for the
                // failure itself.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{this.testCase.TestCaseEnum.ToString()}"
                                                   + $" --> {nameof(ValidateTest)}()" + e);
            }

            return bExitFlag;
        }

        /// <summary>
        /// BEGIN_POLLING is optional for this Testcase as i mentioned in the description
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eleList = new List<StatusMessageElement>();

            return new StatusMessage(eleList, 1);
        }
    }
}
