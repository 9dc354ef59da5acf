/*
 * Runs and grades the CERTIFICATE authentication timing check on a PTx. When the PTx supports
 * authentication, ExecuteTestcase drives one capture session and stores the captured Qi messages;
 * ValidateTest, run afterwards, grades the first stored capture. Grading uses the authentication
 * message list in ObjComm.m_StrmSrv to pair GET_CERTIFICATE with its response and checks the
 * response's protocol version. It then times the gap between a matching ADC message and the next
 * authentication identification message. Sub-results are attached to the test case's result
 * object, which is NONE when authentication is unsupported.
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
    public class TD_9_7_5_PTX_APX_TIM_005 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
		/// <summary>
		/// One entry per finished capture; it stays empty when the case is skipped, and
		/// ValidateTest relies on that to tell a skipped or failed capture from a graded one.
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

        public TD_9_7_5_PTX_APX_TIM_005()
        {
            // Takes the tester communication object from GetTesterCommCfgObject and starts the
            // capture list empty so Count is always safe to read.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
			// Stays false on every path shown.
			bool bExitFlag = false;

			// The prompt appears only when the configuration flag is false, and only a Yes answer
			// turns support on.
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
				// Start_Service and Stop_Service bracket the selection check, so they run even
				// when nothing is captured.
				ObjComm.Start_Service(testCase.TestId.ToString(), null);

				if (testCase.TestResultObject.m_IsSelected)
				{
					// MPP master mode uses its own coil, a wait capped at 300 and an inline status
					// message with 0; other modes use the bottom-right dynamic coil, a 500 pause
					// before StartTX and the ten-minute wait with AddStatusMsgs.
					if (FWAppObj.FWHost.AppMode == AppModule.MPPmaster)
					{
						CoilType coilGetCert = CoilType.MPPBottomRightDynamicCoil;

						ObjComm.startTestCase_MPP(20, coilGetCert, MPP_TestCase_Phase.Enum_ForAuthPTMD);

						ObjComm.Pol_UserInteractions(TestAction.StopTX);
						// TX is stopped before it is restarted on the chosen coil, and only after
						// that does the wait for messages begin.
						ObjComm.Pol_UserInteractions(TestAction.StartTX, coilGetCert, true, true, false);

						ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount,
							new StatusMessage(new List<StatusMessageElement>(), 0));

						// Getupdatedmsgs output is stored with its coil for ValidateTest to read
						// later.
						this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 
						ComplianceSubtestEnum.NONE, coilGetCert));
					}
					else
					{
						ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BottomRightDynamicCoil, false);

                        // The coil is selected directly before the test case starts on this path.
                        ObjComm.StartTestCase_V_1_3(16, CoilType.BottomRightDynamicCoil, SectionID.iTestComplianceSettings);

						ObjComm.Pol_UserInteractions(TestAction.StopTX);

						ObjComm.WaitFor(500);
						ObjComm.Pol_UserInteractions(TestAction.StartTX, CoilType.BottomRightDynamicCoil);

						//need to capture QI messages till certificate response is recived which may take upto 20min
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
				// NONE marks the case as not applicable; with the capture list empty, ValidateTest
				// then leaves NONE untouched.
				testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
				testCase.TestResultObject.UpdateTestResult(TestResult.NONE);
			}

			return bExitFlag;
        }

        public bool ValidateTest()
        {
			bool bExitFlag = false;

			// Grades only the first capture.
			if (qIvalidationhelpers.Count > 0)
            {
                bExitFlag = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else if (this.testCase.TestResultObject.TestResult != TestResult.NONE)
            {
                // Used when nothing was captured and the result is not NONE.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, "
                        + "Verify the setup and rerun");
            }

            return bExitFlag;
        }

        /// <summary>
        /// Adds up to two sub-results: the CERTIFICATE response, which needs protocol version 2,
        /// and t_CertReady, which is measured only after the response is found. Missing messages
        /// give INCOMPLETE; an exception, such as First on an empty QiMsgs list, is logged and ends
        /// grading with the sub-results already added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
			bool bExitFlag = false;

			QITestResult qITestcase1 = new QITestResult("Verify CERTIFICATE response", 0);
            QITestResult qITestcase2 = new QITestResult("Verify t_CertReady", 1);
            QITestResult qITestcase3 = new QITestResult("Verify t_CertTimeout", 2);

            try
            {
                List<QIMsg> iValidMsgs = new List<QIMsg>();

                List<AppFrameWork.AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                // The first GET_CERTIFICATE in list order is the request that gets graded.
                AppFrameWork.AuthMsg GetCertificate = authMsgList
                    .Find(x => x.AuthMsgType == AppFrameWork.AuthenticationMsgType.GET_CERTIFICATE);

                if (GetCertificate != null)
                {
                    // Maps the request span first and then the response span onto the same
                    // sub-result.
                    ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);

                    AppFrameWork.AuthMsg Certificate = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetCertificate);

                    if (Certificate != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITestcase1, Certificate.QiMsgs.First().dStartTime, Certificate.QiMsgs.Last().dStopTime);

                        {
                            double ProtocolVersion_Certificate = Certificate.msgElements
                                .GetMsgElement(AppFrameWork.MsgDecodedEnum.DV_Authentication_Cert_ProtocolVer).DecodedVal;

                            // Exact match on the decoded version: 2 passes, and any other value,
                            // such as 1, fails.
                            if (ProtocolVersion_Certificate == 0x2)
                                qITestcase1.UpdateTestResult(TestResult.PASS);
                            else
                                qITestcase1.UpdateTestResult(TestResult.FAIL);

                            qITestcase1.UpdateTestDesc($"Authentication protocol version in Certificate is set to {ProtocolVersion_Certificate}");

                            qITest.AddTest(qITestcase1);

                            // Keeps only messages lying wholly between the request start and the
                            // response stop.
                            iValidMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);

                            //ADC_End respond to  Get_Certificate is expected to occur not more than t_CertReady seconds after Get_Certificate
                            AppFrameWork.MsgType Msgtype = AppFrameWork.MsgType.PTH05_ADC;

                            // In MPP master mode the ADC search switches to PTH16730112_0100_ADC.
                            if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.MPPmaster)
                                Msgtype = AppFrameWork.MsgType.PTH16730112_0100_ADC;

                            // Requires the element at MsgElement1 to decode to exactly 3; the
                            // first match wins.
                            QIMsg AdcEnd = iValidMsgs.Find(x => x.msgType == Msgtype && x.iMsgElements[(int)AppFrameWork.MsgElementType.MsgElement1].DecodedVal == 3);

                            // Because of the null check inside the predicate, no ADC match makes
                            // this search return null.
                            QIMsg u16_BlockType = iValidMsgs.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && x.msgType == AppFrameWork.MsgType.AuthidentificationMsg);

                            // Missing either message marks t_CertReady INCOMPLETE and returns
                            // false immediately.
                            if (AdcEnd == null || u16_BlockType == null)
                            {
                                qITestcase2.UpdateTestResult(TestResult.INCOMPLETE);
                                qITestcase2.UpdateTestDesc("ADC_End or the CERTIFICATE response was not found");
                                qITest.AddTest(qITestcase2);
                                return bExitFlag;
                            }

                            // With ADC stop at 2.25 and identification start at 5.25 the gap is
                            // 3.0, which passes because the limit of 3 is inclusive.
                            double t_CertReady = u16_BlockType.dStartTime - AdcEnd.dStopTime;

                            if (t_CertReady <= 3)
                                qITestcase2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestcase2.UpdateTestResult(TestResult.FAIL);
                            qITestcase2.UpdateTestDesc("Measured t_CertReady is " + t_CertReady.FormatTime(Units.MILLI));

                            ModuleHelperTPR.Map_TestResult_Timing(qITestcase2, AdcEnd.dStopTime, u16_BlockType.dStartTime);

                            qITest.AddTest(qITestcase2);
                        }
                    }
                    else
                    {
                        // A paired response that never came is INCOMPLETE, not FAIL.
                        qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestcase1.UpdateTestDesc("PTx failed to initiate CERTIFICATE");

                        qITest.AddTest(qITestcase1);
                    }
                }
                else
                {
                    // Without a GET_CERTIFICATE request there is nothing to grade.
                    qITestcase1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestcase1.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");

                    qITest.AddTest(qITestcase1);
                }

            }
            catch (Exception e)
            {
                // Logs the case enum, method name and exception text.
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
