/*
 * Runs and grades the DIGESTS authentication timing check on a PTx. When the PTx supports
 * authentication, ExecuteTestcase runs a capture session with tester caching switched on for its
 * duration and stores the captured Qi messages. ValidateTest then grades the first stored capture
 * against the authentication message list held by ObjComm.m_StrmSrv, so ExecuteTestcase has to run
 * first. Grading pairs GET_DIGESTS with its response, checks the response's protocol version, and
 * times the gap from a matching ADC message to the next authentication identification message.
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
    public class TD_9_7_4_PTX_APX_TIM_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
		/// <summary>
		/// Holds one entry per finished capture and stays empty when authentication is unsupported
		/// or the case is not selected; ValidateTest grades an empty list as INCOMPLETE unless the
		/// result is already NONE.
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

        public TD_9_7_4_PTX_APX_TIM_004()
        {
            // The empty list lets ValidateTest check Count without guarding against null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
			// Stays false on every path; results go through TestResultObject.
			bool bExitFlag = false;

			// The operator is asked only when the configuration flag is false; an answer other
			// than Yes means no support.
			bool authSupport = QIHelper.qIConfiguration.pRx_authSupport;

			/*Ask only if the Authentication Protocol version(in field pRx_authSupport) is not set*/
			DialogResult result = DialogResult.None;
			if (!authSupport)
			{
				result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

				authSupport = result == DialogResult.Yes ? true : false;
			}

			if (authSupport)
			{
				// The service is stopped after the selection check whether or not anything was
				// captured.
				ObjComm.Start_Service(testCase.TestId.ToString(), null);

				if (testCase.TestResultObject.m_IsSelected)
				{
					if (FWAppObj.FWHost.AppMode == AppModule.MPPmaster)
					{
						CoilType coilGetDigests = CoilType.MPPBottomRightDynamicCoil;

						ObjComm.startTestCase_MPP(19, coilGetDigests, MPP_TestCase_Phase.Enum_ForAuthPTMD);
						// Caching is switched on right after the test case starts and switched off
						// only after the capture has been stored; the other path follows the same
						// order.
						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

						ObjComm.Pol_UserInteractions(TestAction.StopTX);
						// On MPP the restart passes three extra flags and there is no 500 pause
						// between StopTX and StartTX.
						ObjComm.Pol_UserInteractions(TestAction.StartTX, coilGetDigests, true, true, false);

						// The MPP wait is capped at 300 and passes an inline empty status message
						// with 0, where the other path passes AddStatusMsgs with 1.
						ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount,
						new StatusMessage(new List<StatusMessageElement>(), 0));
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 
                        ComplianceSubtestEnum.NONE, coilGetDigests));

						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
					}
					else
					{
						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BottomRightDynamicCoil, false);

						// Outside MPP mode the bottom-right dynamic coil is selected directly
						// before the test case starts.
						ObjComm.StartTestCase_V_1_3(15, CoilType.BottomRightDynamicCoil, SectionID.iTestComplianceSettings);
						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

						ObjComm.Pol_UserInteractions(TestAction.StopTX);

						ObjComm.WaitFor(500);
						ObjComm.Pol_UserInteractions(TestAction.StartTX, CoilType.BottomRightDynamicCoil);

						//need to capture QI messages till digest response is recived which may take upto 20min for typeA 
						ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay,
							ObjComm.iFWmsupdateCount, AddStatusMsgs());

						this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
						ComplianceSubtestEnum.NONE, CoilType.BottomRightDynamicCoil));

						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
					}
				}

				ObjComm.Stop_Service(testCase.TestId.ToString());
			}
			else
			{
				// NONE marks the case as not applicable, and ValidateTest leaves it so because the
				// capture list stays empty.
				testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
				testCase.TestResultObject.UpdateTestResult(TestResult.NONE);
			}

			return bExitFlag;
        }

        public bool ValidateTest()
        {
			bool bExitFlag = false;

			// Only the first capture is graded.
			if (qIvalidationhelpers.Count > 0)
            {
                bExitFlag = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (this.testCase.TestResultObject.TestResult != TestResult.NONE)
            {
                // Covers a skipped or empty capture whose result was not already NONE.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, "
                        + "Verify the setup and rerun");
            }

            return bExitFlag;
        }

        /// <summary>
        /// Adds up to two sub-results: the DIGESTS response with protocol version 1, and
        /// t_DigestReady, measured only when both messages are found. An early return leaves after
        /// the timing sub-result is marked INCOMPLETE. Exceptions, for example First on an empty
        /// QiMsgs list, are logged and end grading with the sub-results added so far.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
			bool bExitFlag = false;

			QITestResult qITestcase1 = new QITestResult("Verify DIGESTS response", 0);
            QITestResult qITestcase2 = new QITestResult("Verify t_DigestReady", 1);
            QITestResult qITestcase3 = new QITestResult("Verify t_DigestTimeout", 2);

            try
            {
                List<QIMsg> iValidMsgs = new List<QIMsg>();

                List<AppFrameWork.AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                // Only the first GET_DIGESTS in list order is used.
                AppFrameWork.AuthMsg GetDigest = authMsgList
                    .Find(x => x.AuthMsgType == AppFrameWork.AuthenticationMsgType.GET_DIGESTS);

                if (GetDigest != null)
                {
                    ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);

                    // Null here means GetAuthMsgResponse paired no response with the request.
                    AppFrameWork.AuthMsg Digest = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetDigest);

                    if (Digest != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, Digest.QiMsgs.First().dStartTime, Digest.QiMsgs.Last().dStopTime);

                        {
                            double ProtocolVersion_Digest = Digest.msgElements
                                .GetMsgElement(AppFrameWork.MsgDecodedEnum.DV_Authentication_Digest_ProtocolVer).DecodedVal;

                            // Exact match on the decoded version: 1 passes, any other value, such
                            // as 3, fails.
                            if (ProtocolVersion_Digest == 0x1)
                                qITestcase1.UpdateTestResult(TestResult.PASS);
                            else
                                qITestcase1.UpdateTestResult(TestResult.FAIL);

                            qITestcase1.UpdateTestDesc($"Authentication protocol version in DIGESTS is set to {ProtocolVersion_Digest}");


                            qITest.AddTest(qITestcase1);




                            // Restricts the search to messages lying wholly between the request
                            // start and the response stop.
                            iValidMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetDigest.dStartTime && x.dStopTime <= Digest.dStopTime);

                            //ADC_End respond to  Get_Digests is expected to occur not more than t_DigestReady seconds after Get_Digests
							AppFrameWork.MsgType Msgtype = AppFrameWork.MsgType.PTH05_ADC;

							// MPP master mode searches for PTH16730112_0100_ADC instead of
							// PTH05_ADC.
							if (FWAppObj.FWHost.AppMode == AppModule.MPPmaster)
								Msgtype = AppFrameWork.MsgType.PTH16730112_0100_ADC;

							// The ADC match needs the element at MsgElement1 to decode to exactly
							// 3; the first match in capture order wins.
							QIMsg AdcEnd = iValidMsgs.Find(x => x.msgType == Msgtype && x.iMsgElements[(int)AppFrameWork.MsgElementType.MsgElement1].DecodedVal == 3);

                            // The AdcEnd null check sits inside the predicate, so with no ADC
                            // match this search returns null instead of throwing.
                            QIMsg u16_BlockType = iValidMsgs.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && 
                                    x.msgType == AppFrameWork.MsgType.AuthidentificationMsg);

                            // Returns false straight away with sub-result 2 INCOMPLETE; nothing
                            // after this point runs.
                            if (AdcEnd == null || u16_BlockType == null)
                            {
                                qITestcase2.UpdateTestResult(TestResult.INCOMPLETE);
                                qITestcase2.UpdateTestDesc("ADC_End or the DIGESTS response was not found");
                                qITest.AddTest(qITestcase2);
                                return bExitFlag;
                            }


                            // With ADC stop at 4.0 and identification start at 7.5 the gap is 3.5,
                            // which is over 3 and fails; 3 exactly still passes.
                            double t_DigestReady = u16_BlockType.dStartTime - AdcEnd.dStopTime;

                            if (t_DigestReady <= 3)
                                qITestcase2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestcase2.UpdateTestResult(TestResult.FAIL);
                            qITestcase2.UpdateTestDesc("Measured t_DigestReady is " + t_DigestReady.FormatTime(Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Timing(qITestcase2, AdcEnd.dStopTime, u16_BlockType.dStartTime);

                            qITest.AddTest(qITestcase2);
                        }
                    }
                    else
                    {
                        // A request with no paired response is INCOMPLETE rather than FAIL.
                        qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestcase1.UpdateTestDesc("PTx failed to initiate DIGESTS");

                        qITest.AddTest(qITestcase1);
                    }
                }
                else
                {
                    // No GET_DIGESTS in the list means nothing was sent that could be graded.
                    qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestcase1.UpdateTestDesc("Tester unable to initiate GET_DIGEST");

                    qITest.AddTest(qITestcase1);
                }
            }
            catch (Exception e)
            {
                // Logs the case enum, method name and exception text; any sub-results already
                // added are kept.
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
