/*
 * Runs a GET_CERTIFICATE request check against the tester. ExecuteTestcase opens a service
 * session, sets the request's part and offset fields, waits for messages and stores one message
 * helper. ValidateTest then inspects the authentication messages that the shared stream service
 * collected. ExecuteTestcase must run first, because the no-argument ValidateTest only checks
 * sub-results once a helper has been stored. The two-argument overload reads
 * ObjComm.m_StrmSrv.AuthMsgList and reports its findings as sub-results added to the QITestResult
 * it is given.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using WelriNo;
using PacketModuleLib;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_4_PTX_XXX_YYY_ZZZ_002 : iTestCase
    {
        #region Properties
        /// <summary>
        /// Store and return current test case
        /// </summary>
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
        /// <summary>
        /// get or set Communication Configuration
        /// </summary>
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
        //CertificateValidation helpers
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion Properties

        #region Private Members

        /// <summary>
        /// Refernce of Communication 
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        //Certificate parsing helpers
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Members
        /// <summary>
        /// Constructor of class, Reference will be copied
        /// </summary>
        public TD_1_1_4_PTX_XXX_YYY_ZZZ_002()
        {
            // The helper list starts empty, so ValidateTest sees a count of zero until
            // ExecuteTestcase appends a helper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Opens the service session keyed by the test id. The matching Stop_Service below runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Only selected cases drive the tester. An unselected case adds no helper, so
            // ValidateTest later takes its no-capture branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A6_COIL, false);
                ObjComm.StartTestCase_V_1_3(13, CoilType.A6_COIL, SectionID.PROP_TESTER, false, true, null, false, -1, true, (uint)(PowerSourceType.WPC_BPP), false, false, (int)(PTMode.DP_V2));
                // for optional messages
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.CertificateRequestPart, 6);
                // Together with the part value 6 set just above, offset 16 forms the request that
                // ValidateTest accepts: (6 << 8) | 16 = 0x0610.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.CertificateRequestOffset, 16);
                // End of optional messages 
                 ObjComm.Pol_UserInteractions(TestAction.CONTINUE, CoilType.P9_COIL, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DELAY, CoilType.A6_COIL);

                // Blocks until valid messages arrive, using the status filter built by
                // AddStatusMsgs, with QITimingParameters._10_MinutesDelay as the wait limit.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the updated messages into a helper. Each run appends one helper, and
                // ValidateTest reads only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT, CoilType.A6_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // bRet is not changed after it is set to false, so the pass or fail outcome travels
            // through testCase.TestResultObject instead.
            return bRet;
        }
        /// <summary>
        /// to validate test case using message helper
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool val = false;

            // A stored helper means a capture ran. Without one, the case is marked as not
            // captured.
            if (qIvalidationhelpers.Count > 0)
            {
                val = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An earlier PASS is left untouched. Any other result is replaced with
                // NotAvailable and a rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return val;
        }
        /// <summary>
        /// to validate test case using helper
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Checks the first GET_CERTIFICATE message, then its paired response. Results reach
            // the caller only through the sub-results added to qITest, and val stays false.
            bool val = false;

            QITestResult challengeTest = new QITestResult("Verify GET_CERTIFICATE 1", 1);
            QITestResult QiAuthMsgTDCTest = new QITestResult("Verify Response of GET_CERTIFICATE 1", 2);
            
            try
            {

                List<AuthMsg> authobj = ObjComm.m_StrmSrv.AuthMsgList;

                // List.Find returns the first GET_CERTIFICATE message, or null when there is none,
                // which leads to the else branch.
                AuthMsg authgetCOmsg = authobj.Find(x => (AuthenticationMsgType)x.AuthMsgType == (AuthenticationMsgType)(AuthenticationMsgType.GET_CERTIFICATE));

                if (authgetCOmsg != null)
                {
                    challengeTest.UpdateTestResult(TestResult.PASS);
                    challengeTest.UpdateTestDesc("GET CERTIFICATE message was found at " + AppFrameWork.StaticHelpers.FormatTime(authgetCOmsg.dStartTime, Units.SECONDS));

                    QIMsgElement certreqpart = authgetCOmsg.msgElements.GetMsgElement(MsgDecodedEnum.CertificateRequestPart);
                    QIMsgElement certreqoffset = authgetCOmsg.msgElements.GetMsgElement(MsgDecodedEnum.CertificateRequestOffset);

                    // Puts the part value in the high byte and the offset in the low byte. For
                    // example, part 6 and offset 16 give 0x0610. Any other pair is recorded as
                    // NotAvailable and not as FAIL.
                    var reqoffset = (certreqpart.ParamValue << 8) | (certreqoffset.ParamValue);

                    if (reqoffset == 0x06_10)
                    {
                        // Looks up the response that belongs to this request in the same message
                        // list. If it yields null, reading msgElements throws and the catch
                        // records FAIL.
                        var objtmp = ObjComm.objhelper.GetAuthMsgResponse(authobj, authgetCOmsg);
                        var response = ObjComm.objhelper.GetQIdecodedElement(objtmp.msgElements, MsgDecodedEnum.ProductCert);

                        // A response without a ProductCert element counts as NotAvailable, which
                        // tells the operator to check the setup rather than blaming the device.
                        if (response != null)
                        {
                            // Requires the payload to start with 0x30 0x82 or 0x31 0x82. There is
                            // no length check, so a payload shorter than two bytes throws and is
                            // recorded as a failed sub-result by the catch below.
                            if ((response.PayloadBytes[0] == 0x30 && response.PayloadBytes[1] == 0x82) || ((response.PayloadBytes[0] == 0x31) && ((response.PayloadBytes[1] == 0x82))))
                            {
                                QiAuthMsgTDCTest.UpdateTestResult(TestResult.PASS);
                                QiAuthMsgTDCTest.UpdateTestDesc("Certificate response contains requested part of product unit certificate");
                            }
                            else
                            {
                                QiAuthMsgTDCTest.UpdateTestResult(TestResult.FAIL);
                                QiAuthMsgTDCTest.UpdateTestDesc("Certificate response does not contains requested part of product unit certificate");
                            }
                        }
                        else
                        {
                            QiAuthMsgTDCTest.UpdateTestResult(TestResult.NotAvailable);
                            QiAuthMsgTDCTest.UpdateTestDesc("PRODUCT UNIT CERTIFICATE message was not found, verify setup and rerun");
                        }
                    }
                    else
                    {
                        QiAuthMsgTDCTest.UpdateTestResult(TestResult.NotAvailable);
                        QiAuthMsgTDCTest.UpdateTestDesc("GET CERTIFICATE offset not set to 0x600 , verify setup and rerun");
                    }
                    // Both sub-results are added on this branch or by the catch below; when no
                    // request is found, only the challenge result is recorded.
                    qITest.AddTest(challengeTest);
                    qITest.AddTest(QiAuthMsgTDCTest);


                }
                else
                {
                    challengeTest.UpdateTestResult(TestResult.NotAvailable);
                    challengeTest.UpdateTestDesc("GET CERTIFICATE was not found , verify setup and rerun");

                    qITest.AddTest(challengeTest);
                }
            }
            catch (Exception)
            {
                // Reached by any exception during validation. The response result becomes FAIL,
                // both results are added, and challengeTest keeps the state it had, which is PASS
                // if the request had already been found.
                QiAuthMsgTDCTest.UpdateTestResult(TestResult.FAIL);
                QiAuthMsgTDCTest.UpdateTestDesc("Certificate response could not be validated, verify setup and rerun");
                qITest.AddTest(challengeTest);
                qITest.AddTest(QiAuthMsgTDCTest);
            }
            return val;
        }
        /// <summary>
        /// add status messages for waitforvalidmsgs
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The status message has an empty element list and the value 1. It is passed to
            // waitforvalidMsgs in ExecuteTestcase.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(statusMessageElements, 1);

        }


    }
}
