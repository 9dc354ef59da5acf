/*
 * Checks how a power transmitter handles a second certificate request during authentication.
 * ExecuteTestcase drives a place-and-remove sequence on the Subset 0 coil and stores the captured
 * messages, and ValidateTest then works on the stream service's AuthMsgList. It finds a
 * GET_CERTIFICATE whose length element is 2, its response, and the next later GET_CERTIFICATE. It
 * then grades that second request's offset against the first response and its length against 1,
 * and checks that its answer is an ERROR with the expected header, code and data. Whenever a step
 * of the exchange is missing, a NotVerified result records where it stopped.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.SyreZo
{
    #region REQ_1_1_1_PTX_APX_CRT_IRE_001
    public class TD_1_1_1_PTX_APX_CRT_IRE_001 : iTestCase
    {
        #region Public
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

        #endregion
        #region private

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_1_1_1_PTX_APX_CRT_IRE_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service are both keyed by the test id, and Stop_Service runs
            // even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region A.1.1 REQ_1_1_1_PTX_APX_CRT_IRE_001
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Generate Subset0 Power Signals or Baseline Power Signals
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Subset_0_Coil);
                ObjComm.StartTestCase_V_1_3(8, CoilType.Subset_0_Coil, SectionID._1_1);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.AnyCoil);
                ObjComm.WaitFor(500);

                //Place and remove PTx
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Subset_0_Coil);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest passes the first helper on, but every check reads the stream
                // service list instead.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNDEFINED, CoilType.Subset_0_Coil));
            }
            #endregion
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // Without a stored helper, a result that is not already PASS becomes NotVerified with
            // a hint to rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var retVal = false;
            var intialOffset = -1;
            // Four sub-results numbered 1 to 4; which of them reach qITest depends on how far the
            // exchange got.
            QITestResult CertificateRetrieval_Response = new QITestResult("Verify Response of GET_CERTIFICATE 1", 1);
            QITestResult OffsetinCertificateRetrieva2_Authentication = new QITestResult("Verify offset of GET_CERTIFICATE 2", 2);
            QITestResult LengthinCertificateRetrieva2_Authentication = new QITestResult("Verify Length of GET_CERTIFICATE 2", 3);
            QITestResult ErrorResponseforInvalidQuery = new QITestResult("Verify ERROR CODE", 4);
            try
            {
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first GET_CERTIFICATE whose AUTH_CERT_LENGTH element decodes to 2;
                // should GetMsgElement return null for some request, reading DecodedVal throws and
                // the catch ends validation.
                var GetCertificate1 = authMsgList.Find(x => (x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE && x.msgElements.GetMsgElement(MsgDecodedEnum.AUTH_CERT_LENGTH).DecodedVal == 2));

                if (GetCertificate1 != null)
                {
                    // A null answer to the first request is reported as NotVerified.
                    var CertificateResponse = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetCertificate1);
                    if (CertificateResponse != null)
                    {
                        // At least three payload bytes are needed, since bytes 1 and 2 are read
                        // next.
                        if (CertificateResponse.Payload.Count > 2)
                        {

                            // Shifts bind tighter than the OR, so bytes 1 and 2 form a value high
                            // byte first: 0x01 and 0x2C give 300.
                            intialOffset = CertificateResponse.Payload[1] << 8 | CertificateResponse.Payload[2];

                            // The second request is the first GET_CERTIFICATE in list order whose
                            // start time is later than the first request's.
                            var GetCertificate2 = authMsgList.Find(x => (x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE && x.dStartTime > GetCertificate1.dStartTime));

                            if (GetCertificate2 != null)
                            {
                                var CertificateResponse2 = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetCertificate2);
                                if (CertificateResponse2 != null)
                                {
                                    // The expected offset comes from the AUTH_CERT_OFFSET element
                                    // decoded from the first response, not from the first request.
                                    var offsetElement = CertificateResponse.msgElements.GetMsgElement(MsgDecodedEnum.AUTH_CERT_OFFSET);
                                    // Parsed as ((byte1 >> 5) << 8) | byte2, so only the top three
                                    // bits of byte 1 form the high part; bytes 0x20 and 0x05 give
                                    // (1 << 8) | 5 = 261.
                                    var offsetValueinReq2 = GetCertificate2.Payload[1] >> 5 << 8 | GetCertificate2.Payload[2];

                                    // A mismatch is recorded as NotVerified, not FAIL.
                                    if (offsetValueinReq2 == offsetElement.DecodedVal)
                                    {
                                        OffsetinCertificateRetrieva2_Authentication.TestResult = TestResult.PASS;
                                        OffsetinCertificateRetrieva2_Authentication.UpdateTestDesc("Offset of GET CERTIFICATE 2 set to Certificate 1 length");
                                    }
                                    else
                                    {
                                        OffsetinCertificateRetrieva2_Authentication.TestResult = TestResult.NotVerified;
                                        OffsetinCertificateRetrieva2_Authentication.UpdateTestDesc("Offset of GET CERTIFICATE 2 not set to Certificate 1 length");
                                    }

                                    // The offset result is added only when the second request got
                                    // an answer; the length and error checks below run either way.
                                    qITest.AddTest(OffsetinCertificateRetrieva2_Authentication);
                                }

                                var LengthOfCert2 = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.AUTH_CERT_LENGTH);
                                var LargestElementOfCert2 = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.AUTH_CERT_NO);
                                // AUTH_CERT_NO is taken as the high byte and AUTH_CERT_LENGTH as
                                // the low byte, so only 0 and 1 pass; 1 and 1 would give 257.
                                var lengthValueofCert2 = (LargestElementOfCert2.ParamValue << 8) | LengthOfCert2.ParamValue;
                                if (lengthValueofCert2 == 1)
                                {
                                    LengthinCertificateRetrieva2_Authentication.TestResult = TestResult.PASS;
                                    LengthinCertificateRetrieva2_Authentication.UpdateTestDesc("Length of GET CERTIFICATE 2 set to 1");
                                }
                                else
                                {
                                    LengthinCertificateRetrieva2_Authentication.TestResult = TestResult.NotVerified;
                                    LengthinCertificateRetrieva2_Authentication.UpdateTestDesc("Length of GET CERTIFICATE 2 not set to 1");
                                }
                                qITest.AddTest(LengthinCertificateRetrieva2_Authentication);

                                // Same lookup as the offset check; a missing answer, or any
                                // message type other than ERROR, is a FAIL.
                                var ErrorResponse = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, GetCertificate2);

                                if (ErrorResponse != null && ErrorResponse.AuthMsgType == AuthenticationMsgType.ERROR)
                                {
                                    // This PASS is provisional, because the three checks below
                                    // each overwrite the result and description, leaving the
                                    // error-data outcome in place.
                                    ErrorResponseforInvalidQuery.UpdateTestResult(TestResult.PASS);

                                    if (ErrorResponse.Payload[0] == 0x17)
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.PASS;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Authentication Message header set to 0x17");
                                    }
                                    else
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.FAIL;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Authentication Message header not set to 0x17");
                                    }

                                    // If GetMsgElement returns null for Error_Code or Error_Data,
                                    // the direct DecodedVal read throws into the catch.
                                    if (ErrorResponse.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 0x01)
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.PASS;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Error code set to 0x01");
                                    }
                                    else
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.FAIL;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Error code not set to 0x01");
                                    }

                                    if (ErrorResponse.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0x00)
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.PASS;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Error data set to 0x00");
                                    }
                                    else
                                    {
                                        ErrorResponseforInvalidQuery.TestResult = TestResult.FAIL;
                                        ErrorResponseforInvalidQuery.UpdateTestDesc("Error data not set to 0x00");
                                    }
                                }
                                else
                                {
                                    ErrorResponseforInvalidQuery.UpdateTestResult(TestResult.FAIL);
                                    ErrorResponseforInvalidQuery.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE 2");
                                }
                                qITest.AddTest(ErrorResponseforInvalidQuery);
                            }
                            else
                            {
                                // With no later request, the length and error checks are skipped,
                                // and only the offset result is added, as NotVerified.
                                OffsetinCertificateRetrieva2_Authentication.UpdateTestResult(TestResult.NotVerified);
                                OffsetinCertificateRetrieva2_Authentication.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 2");
                                qITest.AddTest(OffsetinCertificateRetrieva2_Authentication);

                            }
                        }
                        else
                        {
                            // A first response of two bytes or fewer stops here, before any second
                            // request is searched for.
                            CertificateRetrieval_Response.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1 with only 2 bytes");
                            CertificateRetrieval_Response.UpdateTestResult(TestResult.NotVerified);
                            qITest.AddTest(CertificateRetrieval_Response);
                        }
                    }
                    else
                    {
                        CertificateRetrieval_Response.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1");
                        CertificateRetrieval_Response.UpdateTestResult(TestResult.NotVerified);
                        qITest.AddTest(CertificateRetrieval_Response);

                    }
                }
                else
                {
                    // When no first request is found, validation ends with a single NotVerified
                    // result.
                    CertificateRetrieval_Response.UpdateTestResult(TestResult.NotVerified);
                    CertificateRetrieval_Response.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 1");
                    qITest.AddTest(CertificateRetrieval_Response);
                }
            }
            catch (Exception ex)
            {
                // Results added before the exception stay in qITest, and the error goes to the
                // debug log with the test case name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Any, testCase.TestCaseEnum.ToString() + $" --> {nameof(ValidateTest)}()" + ex?.ToString());
            }
            return retVal;
        }


        /// <summary>
        /// Empty status message that ExecuteTestcase hands to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
            StatusMessage message = new StatusMessage(statusMessageElement, 1);
            return message;
        }
    }
    #endregion
}
