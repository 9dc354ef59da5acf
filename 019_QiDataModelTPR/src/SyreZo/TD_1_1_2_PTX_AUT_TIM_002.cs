/*
 * Captures an authentication exchange and checks the PTx's CERTIFICATE reply for its protocol
 * version and two timings. ExecuteTestcase stores a message snapshot that ValidateTest later
 * reads. The GET_CERTIFICATE request and its reply come from ObjComm.m_StrmSrv.AuthMsgList, while
 * the ADC status and placement event used as timing references come from the snapshot. Up to three
 * child results are added: version, t_CertReady and t_CertTimeout. Fewer are added when a
 * reference message is missing.
 */
using System;
using System.Collections.Generic;


using AppFrameWork;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_2_PTX_AUT_TIM_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, one snapshot for each selected run; ValidateTest reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_1_2_PTX_AUT_TIM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Execuetes the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            // The service is opened and later closed even when the case is not selected; only the
            // capture steps depend on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BSenseCoil);

                // The sequence runs in order: section start, PTx placement on the Float coil, a
                // 500 pause, margin rise on the BSense coil, then the message wait. The snapshot
                // below is taken only after the wait returns.
                ObjComm.StartTestCase_V_1_3(16, CoilType.BSenseCoil, SectionID.Authentication, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePTx, CoilType.Float, true);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RiseMargin2AllVoltage, CoilType.BSenseCoil, true);

                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum), CoilType.BSenseCoil));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bRes;
        }

        /// <summary>
        /// Validates the Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRes = false;
            // With a snapshot, the reply is graded against the first one. Without one, a result
            // already at PASS is left alone and any other result becomes Tool_Error.
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Tool_Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRes;
        }

        /// <summary>
        /// Validates the test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            QiDataResultsModel.QITestResult testResult = new QiDataResultsModel.QITestResult("Verify CERTIFICATE response", 0);
            QiDataResultsModel.QITestResult T_CertReady = new QiDataResultsModel.QITestResult("Verify t_CertReady", 1);
            QiDataResultsModel.QITestResult T_CertTimeOut = new QiDataResultsModel.QITestResult("Verify t_CertTimeout", 2);
            try
            {
                List<AppFrameWork.QIMsg> _qIMsgs = new List<QIMsg>();


                var AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Find takes the first GET_CERTIFICATE, so only the first request in the stream
                // and its reply are graded.
                AppFrameWork.AuthMsg GetCertificate = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    var Certificate = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, GetCertificate);
                    if (Certificate != null)
                    {
                        double Version = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.Protocol_Version).DecodedVal;
                        // Only an exact decoded version of 2 passes; the description reports the
                        // decoded value either way.
                        if (Version == 0x02) testResult.UpdateTestResult(TestResult.PASS);
                        else testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc(string.Format("Authentication protocol version in Certificate is set to {0}", Version));
                        qITest.AddTest(testResult, true);


                        // The window runs from the request's start to the reply's stop, so ADC and
                        // placement messages outside that exchange cannot be picked as references.
                        _qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);
                        // Selects the ADC status whose first element is 0, which is used as the
                        // reference point for both timings. If there is none, or no placement
                        // event follows it, t_CertReady is reported as a tool error.
                        var AdcEnd = _qIMsgs.Find(x => x.msgType == MsgType.ADConfigStatus && x.iMsgElements[0].DecodedVal == 0x00);
                        // The AdcEnd null test inside the predicate keeps it from dereferencing a
                        // missing reference; the search then finds nothing. A match must start
                        // strictly after the ADC reference.
                        var ManufacturerPlacementEvent = _qIMsgs.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && (int)x.msgType == 0xAAFF);
                        if (AdcEnd == null || ManufacturerPlacementEvent == null)
                        {
                            T_CertReady.UpdateTestResult(TestResult.Tool_Error);
                            T_CertReady.UpdateTestDesc("ADC_End or the manufacturer placement event was not found");
                            qITest.AddTest(T_CertReady, true);
                            // Returning here also skips t_CertTimeout, which measures from the
                            // same ADC reference. The version result has already been added.
                            return bRes;
                        }
                        var readyTime = ManufacturerPlacementEvent.dStartTime - AdcEnd.dStartTime;
                        // The test is strictly below 3 in the timestamps' own units, so a gap of
                        // exactly 3 fails.
                        if (readyTime < 3)
                            T_CertReady.UpdateTestResult(TestResult.PASS);
                        else
                            T_CertReady.UpdateTestResult(TestResult.FAIL);
                        T_CertReady.UpdateTestDesc("Measured t_CertReady is " + readyTime.FormatTime(Units.mS));
                        qITest.AddTest(T_CertReady, true);


                        var t_CertChunkTimeOut = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.t_CertChunkTimeout).DecodedVal;
                        // The span is measured from the ADC reference to the end of the
                        // CERTIFICATE reply, not from the GET_CERTIFICATE request.
                        var t_CertTimeOut = Certificate.dStopTime - AdcEnd.dStartTime;
                        // The limit is 0.3 times the decoded t_CertChunkTimeout plus 4. A decoded
                        // value of 10 gives 10 × 0.3 + 4 = 7, so a span of 6.9 passes and a span
                        // of 7 fails.
                        if (t_CertTimeOut < (t_CertChunkTimeOut * 0.3) + 4)
                            T_CertTimeOut.UpdateTestResult(TestResult.PASS);
                        else
                            T_CertTimeOut.UpdateTestResult(TestResult.FAIL);
                        T_CertTimeOut.UpdateTestDesc("Measured t_CertTimeout is " + t_CertTimeOut.FormatTime(Units.mS));
                        qITest.AddTest(T_CertTimeOut, true);
                    }
                    else
                    {
                        testResult.UpdateTestResult(TestResult.Tool_Error);
                        testResult.UpdateTestDesc("PTx failed to initiate CERTIFICATE");
                        qITest.AddTest(testResult, true);
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.Tool_Error);
                    testResult.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                    qITest.AddTest(testResult, true);
                }

            }
            catch (Exception Ex)
            {
                // A missing message element or any other exception ends validation here. Results
                // already added remain, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bRes;
        }
        /// <summary>
        /// Adds Status Message
        /// </summary>
        /// <returns></returns>
        public QiDataModelTPR.StatusMessage AddStatusMsgs()
        {
            // The list is left empty, so the message wait receives a QIReceived-mode status
            // message with no elements.
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            return new QiDataModelTPR.StatusMessage(StatusMsg, TesterMode.QIReceived);
        }


    }


}
