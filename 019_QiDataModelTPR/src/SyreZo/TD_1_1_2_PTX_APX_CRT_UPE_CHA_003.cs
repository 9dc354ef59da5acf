/*
 * Drives four authentication test cases on a tester and grades the authentication messages it
 * captures. Each class is used through iTestCase in a fixed order: testCase must be set, then
 * ExecuteTestcase runs the tester and adds one QIvalidationhelper to the list, then ValidateTest
 * grades the result. Grading reads the authentication messages held in
 * ObjComm.m_StrmSrv.AuthMsgList and writes QITestResult subtests into testCase.TestResultObject.
 * The first three classes look for a tester request of type CHALLENGE, GET_CERTIFICATE or
 * GET_DIGESTS and expect an Error_RS reply to it. The fourth sets a certificate chain segment
 * length field to 64 and then checks the length of the segment in the received CERTIFICATE
 * message.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;


namespace QiDataModelTPR.SyreZo
{
    /// <summary>
    /// Runs a test with CHALLENGE as the request under test, and passes only if the reply to it is
    /// an Error_RS whose header byte, error code and error data all hold the expected values.
    /// </summary>
    public class TD_1_1_2_PTX_APX_CRT_UPE_CHA_003 : iTestCase
    {
        /// <summary>
        /// The constructor leaves this null and both ExecuteTestcase and ValidateTest dereference
        /// it, so the caller must assign it before calling either one.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Defines an object for QI BRIVATRA Tester Utilties 
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase adds at most one helper per run, and ValidateTest uses only whether the
        /// list is empty and its first element.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// Defines an object for QI Tester Obejct
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Gets the tester communication object with a false argument and starts with an empty
        /// helper list, so ValidateTest before any run takes its empty-list branch.
        /// </summary>
        public TD_1_1_2_PTX_APX_CRT_UPE_CHA_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The returned btestStatus is never changed from false, so callers must read the outcome
        /// from testCase.TestResultObject and not from the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool btestStatus = false;
            // The service is started before the selection check and stopped at the end of the
            // method in both cases, so an unselected case still opens and closes the service.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the case is not selected, no helper is added and ValidateTest later reports
            // NOT_EXECUTED unless the result is already PASS.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_1, false);

                // This call matches the GET_CERTIFICATE and GET_DIGESTS classes in every argument
                // except the last one, which is 3 here and 2 and 1 there.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Coil_1, SectionID.TD_1_1_2_Section1314, false, true, null, false, -1, true, 0, false, false, 3);
                // TestRun_Start is sent with Dut_Coil and TestRun_Stop with Coil_1, and a WaitFor
                // of 500 comes between them; the same order is used in every class here.
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Start, CoilType.Dut_Coil, true, true);
                ObjComm.WaitFor(500, null, false, 0);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Stop, CoilType.Coil_1, true, true);

                // Blocks until valid messages arrive or the ten-minute delay runs out, matching
                // against the status message from AddStatusMsgs; the messages must be in place
                // before Getupdatedmsgs is read on the next line.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Adding this helper is what lets ValidateTest do full grading; the subtest enum
                // passed is Unknown and the coil is Coil_1.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.Coil_1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return btestStatus;
        }

        /// <summary>
        /// Either does full grading through the overload below, or marks the whole case
        /// NOT_EXECUTED when ExecuteTestcase captured nothing.
        /// </summary>
        public bool ValidateTest()
        {
            bool btestStatus = false;
            //If the validation list carries test results for validation the
            //logic shall bee executed else the the tester will let the user 
            //know of test failure due to lack of validation helpers.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed, so if ExecuteTestcase ran more than once, later
                // captures are not used for grading.
                btestStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current overall TestResult back through UpdateTestResult after the
                // overload has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //final test result            
            }
            else
            {
                // A result that is already PASS is kept even with no helpers; any other value
                // becomes NOT_EXECUTED with a rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return btestStatus;
        }

        /// <summary>
        /// Grades the CHALLENGE exchange, using the shared stream-service message list as its
        /// source of messages.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool btestStatus = false;
            // Subtest 1 always ends up in qITest unless an exception occurs. Subtest 2 is added
            // only when the reply is an Error_RS.
            QITestResult qiSubTest = new QITestResult("Verify Response of CHALLENGE", 1); //1.3.1.4 & 1.3.1.5
            QITestResult qiSubTest2 = new QITestResult("Verify ERROR CODE", 2); //1.3.1.7

            try
            {
                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList; ;
                // List.Find returns the first CHALLENGE whose Requested_Message_Type decodes to 2,
                // or null, so only the earliest matching request is graded.
                AuthMsg authMsg = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE && 
                                                    x.msgElements.GetMsgElement(MsgDecodedEnum.Requested_Message_Type).DecodedVal == 2);
                if (authMsg != null)
                {
                    // Looks up the reply that objhelper pairs with this request in the same list;
                    // null means no reply was paired.
                    AuthMsg errMsgRsp = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, authMsg);

                    if (errMsgRsp != null)
                    {
                        // An Error_RS reply passes subtest 1. Any other reply type fails it, and
                        // subtest 2 is then never created in the report.
                        if (errMsgRsp.AuthMsgType == AuthenticationMsgType.Error_RS)
                        {
                            qiSubTest.UpdateTestResult(TestResult.PASS);
                            qiSubTest.UpdateTestDesc("PTx initiated Error response for CHALLENGE");
                            qITest.AddTest(qiSubTest);


                            // Subtest 2 starts at PASS, and each of the three checks below can
                            // only lower it to FAIL. Example: header 0x17, error code 2, error
                            // data 0 leaves FAIL after the last check.
                            qiSubTest2.UpdateTestResult(TestResult.PASS);
                            if (errMsgRsp.Payload[0] == 0x17)
                            {
                                qiSubTest2.TestResult = TestResult.PASS;
                                qiSubTest2.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            //Error code set to 0x02 for Challenge hence Error data set to 0x01                    
                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 2)
                            {
                                // Only the description changes when the error code matches; the
                                // result is kept from the header check.
                                qiSubTest2.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error code not set to 0x02");
                            }

                            // The expected error data is 1, and a mismatch fails subtest 2 even if
                            // the header and error code matched.
                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 1)
                            {
                                qiSubTest2.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error data not set to 0x01");
                            }
                            // Subtest 2 is added only after all three checks have run, so it
                            // carries the combined result.
                            qITest.AddTest(qiSubTest2);
                        }
                        else
                        {
                            // A reply was paired but it is not an Error_RS, so subtest 1 fails.
                            qiSubTest.UpdateTestResult(TestResult.FAIL);
                            qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                            qITest.AddTest(qiSubTest);
                        }
                    }
                    else
                    {
                        // No reply was paired with the request, which is reported with the same
                        // FAIL text as a wrong reply type.
                        qiSubTest.UpdateTestResult(TestResult.FAIL);
                        qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                        qITest.AddTest(qiSubTest);
                    }
                }
                else
                {
                    // NOT_EXECUTED here means the tester's own CHALLENGE with type 2 was not in
                    // the list, not that the device replied wrongly.
                    qiSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qiSubTest.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(qiSubTest);
                }
            }
            catch (System.Exception Ex)
            {
                // Any exception is logged with the test case enum name and swallowed. Subtests
                // added before the throw remain, and the method still returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }

            return btestStatus;
        }

        /// <summary>
        /// Builds the status message that waitforvalidMsgs waits on, with an empty element list and
        /// the value 1. All four classes build the same one.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
    }


    /// <summary>
    /// Same run and grading flow as the CHALLENGE case, but the request under test is
    /// GET_CERTIFICATE and StartTestCase_V_1_3 gets 2 as its last argument.
    /// </summary>
    public class TD_1_1_2_PTX_APX_CRT_UPE_CRT_002 : iTestCase
    {
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because the constructor leaves
        /// it null.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Defines an object for QI BRIVATRA Tester Utilties 
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Gains one entry per selected run of ExecuteTestcase; ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// Defines an object for QI Tester Obejct
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Gets the tester object with a false argument and an empty helper list; nothing else is
        /// set up until testCase is assigned.
        /// </summary>
        public TD_1_1_2_PTX_APX_CRT_UPE_CRT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool btestStatus = false;
            // The service is started whether or not the case is selected, and Stop_Service at the
            // end balances it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the case is unselected, the tester is not driven and the helper list stays
            // empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_1, false);

                // The arguments match the CHALLENGE class except the last one, 2.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Coil_1, SectionID.TD_1_1_2_Section1314, false, true, null, false, -1, true, 0, false, false, 2);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Start, CoilType.Dut_Coil, true, true);
                // The wait between the start and stop interactions is 500, passed to WaitFor with
                // the same extra arguments as in the other classes.
                ObjComm.WaitFor(500, null, false, 0);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Stop, CoilType.Coil_1, true, true);

                // The helper below is built only after this wait returns, so Getupdatedmsgs reads
                // what arrived during it.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.Coil_1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return btestStatus;
        }

        /// <summary>
        /// With no captured helper, any result other than PASS becomes NOT_EXECUTED with the setup
        /// hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool btestStatus = false;
            //If the validation list carries test results for validation the
            //logic shall bee executed else the the tester will let the user 
            //know of test failure due to lack of validation helpers.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes subtests into TestResultObject, which is then passed back
                // through UpdateTestResult with its current result.
                btestStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //final test result            
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return btestStatus;
        }

        /// <summary>
        /// Grades the GET_CERTIFICATE exchange from ObjComm.m_StrmSrv.AuthMsgList with the same
        /// three-level check as the CHALLENGE case.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool btestStatus = false;
            QITestResult qiSubTest = new QITestResult("Verify Response of GET_CERTIFICATE", 1); //1.3.1.4 & 1.3.1.5
            QITestResult qiSubTest2 = new QITestResult("Verify ERROR CODE", 2); //1.3.1.7

            try
            {
                // Subtest 1 is attached before the message lookup, so it is present in qITest even
                // if the lookup throws.
                qITest.AddTest(qiSubTest);

                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList; ;
                // Takes the first GET_CERTIFICATE whose Requested_Message_Type decodes to 2; later
                // matching requests are ignored.
                AuthMsg authMsg = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE && 
                                                    x.msgElements.GetMsgElement(MsgDecodedEnum.Requested_Message_Type).DecodedVal == 2); ;
                if(authMsg != null)
                {
                    // Finds the reply paired with that request in the same list; null leads to the
                    // FAIL branch further down.
                    AuthMsg errMsgRsp = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, authMsg);

                    if (errMsgRsp != null)
                    {
                        if (errMsgRsp.AuthMsgType == AuthenticationMsgType.Error_RS)
                        {
                            // Passing here requires only that the reply type is Error_RS; the
                            // byte-level checks go into subtest 2.
                            qiSubTest.UpdateTestResult(TestResult.PASS);
                            qiSubTest.UpdateTestDesc("PTx initiated Error response for GET_CERTIFICATE");
                            qITest.AddTest(qiSubTest);


                            // Starts subtest 2 at PASS, and any of the three checks below can
                            // lower it to FAIL; none of them raises it again.
                            qiSubTest2.UpdateTestResult(TestResult.PASS);
                            if (errMsgRsp.Payload[0] == 0x17)
                            {
                                qiSubTest2.TestResult = TestResult.PASS;
                                qiSubTest2.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            //Error code set to 0x02 for Challenge hence Error data set to 0x01                    
                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 2)
                            {
                                qiSubTest2.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error code not set to 0x02");
                            }

                            // Error data must decode to 1; the same value is required for all
                            // three request types in this file.
                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 1)
                            {
                                qiSubTest2.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error data not set to 0x01");
                            }
                            qITest.AddTest(qiSubTest2);
                        }
                        else
                        {
                            // The reply type is something other than Error_RS, so subtest 1 fails
                            // and no error-code subtest is recorded.
                            qiSubTest.UpdateTestResult(TestResult.FAIL);
                            qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                            qITest.AddTest(qiSubTest);
                        }
                    }
                    else
                    {
                        qiSubTest.UpdateTestResult(TestResult.FAIL);
                        qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                        qITest.AddTest(qiSubTest);
                    }
                }                
                else
                {
                    // The tester's GET_CERTIFICATE request with type 2 was not found, so the
                    // device cannot be judged.
                    qiSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qiSubTest.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                    qITest.AddTest(qiSubTest);
                }

            }
            catch (System.Exception Ex)
            {
                // The exception is logged with the test case name and not rethrown, so the caller
                // sees only the subtests added so far.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }

            return btestStatus;
        }

        /// <summary>
        /// Supplies waitforvalidMsgs with a status message built from an empty element list and 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
    }

    /// <summary>
    /// Same flow as the other error-reply cases for GET_DIGESTS, with StartTestCase_V_1_3 last
    /// argument 1 and caching turned on during the run.
    /// </summary>
    public class TD_1_1_2_PTX_APX_CRT_UPE_DIG_001 : iTestCase
    {
        /// <summary>
        /// Null until assigned; it must be set before ExecuteTestcase runs, because its TestId and
        /// TestResultObject are read there.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Defines an object for QI BRIVATRA Tester Utilties 
        /// </summary>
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


        /// <summary>
        /// Defines an object for QI Tester Obejct
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The constructor fetches the communication object with a false argument and creates the
        /// empty helper list that ExecuteTestcase fills.
        /// </summary>
        public TD_1_1_2_PTX_APX_CRT_UPE_DIG_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool btestStatus = false;
            // The service brackets the whole method, and Stop_Service runs even when the case is
            // not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_1, false);

                // The last argument here is 1; the CHALLENGE and GET_CERTIFICATE classes pass 3
                // and 2.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Coil_1, SectionID.TD_1_1_2_Section1314, false, true, null, false, -1, true, 0, false, false, 1);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Start, CoilType.Dut_Coil, true, true);
                // Caching is switched on after TestRun_Start and before the wait, and stays on
                // until the helper below has been captured.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                ObjComm.WaitFor(500, null, false, 0);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Stop, CoilType.Coil_1, true, true);

                // Waits for valid messages with the same count, timeout and status message as the
                // sibling classes.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.Coil_1));
                // Caching is switched off only after Getupdatedmsgs has been read into the helper,
                // which keeps the capture within the cached period.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return btestStatus;
        }

        /// <summary>
        /// Routes to full grading when a helper exists, or else marks the case NOT_EXECUTED unless
        /// it already passed.
        /// </summary>
        public bool ValidateTest()
        {
            bool btestStatus = false;
            //If the validation list carries test results for validation the
            //logic shall bee executed else the the tester will let the user 
            //know of test failure due to lack of validation helpers.
            if (qIvalidationhelpers.Count > 0)
            {
                btestStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //final test result            
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return btestStatus;
        }

        /// <summary>
        /// Grades the GET_DIGESTS exchange from the stream service's AuthMsgList; subtest 1 checks
        /// the reply type and subtest 2 checks its bytes.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool btestStatus = false;
            QITestResult qiSubTest = new QITestResult("Verify Response of GET_DIGESTS", 1); //1.3.1.4 & 1.3.1.5
            QITestResult qiSubTest2 = new QITestResult("Verify ERROR CODE", 2); //1.3.1.7

            try
            {
                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Matches only GET_DIGESTS requests whose Requested_Message_Type decodes to 2, and
                // takes the first one found.
                AuthMsg authMsg = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGESTS && 
                                                    x.msgElements.GetMsgElement(MsgDecodedEnum.Requested_Message_Type).DecodedVal == 2); ;
                if (authMsg != null)
                {
                    // The reply is looked up by objhelper from the same list the request came
                    // from.
                    AuthMsg errMsgRsp = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, authMsg);

                    if (errMsgRsp != null)
                    {
                        if (errMsgRsp.AuthMsgType == AuthenticationMsgType.Error_RS)
                        {
                            qiSubTest.UpdateTestResult(TestResult.PASS);
                            qiSubTest.UpdateTestDesc("PTx initiated Error response for GET_DIGESTS");
                            qITest.AddTest(qiSubTest);


                            // Example: header 0x17, error code 2 and error data 1 keep subtest 2
                            // at PASS; any single mismatch leaves it at FAIL.
                            qiSubTest2.UpdateTestResult(TestResult.PASS);
                            if (errMsgRsp.Payload[0] == 0x17)
                            {
                                qiSubTest2.TestResult = TestResult.PASS;
                                qiSubTest2.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            //Error code set to 0x02 for Challenge hence Error data set to 0x01                    
                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 2)
                            {
                                qiSubTest2.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error code not set to 0x02");
                            }

                            if (errMsgRsp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 1)
                            {
                                qiSubTest2.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                qiSubTest2.TestResult = TestResult.FAIL;
                                qiSubTest2.UpdateTestDesc("Error data not set to 0x01");
                            }
                            // Subtest 2 is added after all three checks, so an exception inside
                            // them leaves only subtest 1 in qITest.
                            qITest.AddTest(qiSubTest2);
                        }
                        else
                        {
                            // A non-error reply fails subtest 1 with the same text as a missing
                            // reply.
                            qiSubTest.UpdateTestResult(TestResult.FAIL);
                            qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for GET_DIGESTS");
                            qITest.AddTest(qiSubTest);
                        }
                    }
                    else
                    {
                        qiSubTest.UpdateTestResult(TestResult.FAIL);
                        qiSubTest.UpdateTestDesc("PTx unable to initiate Error response for GET_DIGESTS");
                        qITest.AddTest(qiSubTest);
                    }
                }
                else
                {
                    // The tester's own GET_DIGESTS request with type 2 was not found, so the
                    // result is NOT_EXECUTED rather than FAIL.
                    qiSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qiSubTest.UpdateTestDesc("Tester unable to initiate GET_DIGESTS");
                    qITest.AddTest(qiSubTest);
                }
            }
            catch (System.Exception Ex)
            {
                // The error is logged and swallowed, so ValidateTest() still re-applies whatever
                // result is current.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }

            return btestStatus;
        }

        /// <summary>
        /// Gives waitforvalidMsgs a status message with no elements and the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
    }

    /// <summary>
    /// Sets the certificate chain segment length field to 64, runs the tester, then checks that the
    /// CERTIFICATE message's segment holds between 1 and 64 bytes.
    /// </summary>
    public class TD_1_1_2_PTX_APX_CRT_xxx_xx2 : iTestCase
    {
        /// <summary>
        /// Must be set before use, because ExecuteTestcase reads TestId and the selection flag from
        /// it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Defines an object for QI BRIVATRA Tester Utilties 
        /// </summary>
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


        /// <summary>
        /// Defines an object for QI Tester Obejct
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Like the other constructors, it gets the tester object with a false argument and starts
        /// with an empty helper list.
        /// </summary>
        public TD_1_1_2_PTX_APX_CRT_xxx_xx2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false); 
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool btestStatus = false;
            // The service opens before the selection check and closes at the end of the method
            // whether or not the case ran.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_1, false);
                // This class is the only one that passes 11 as the first argument; the other
                // arguments match the GET_DIGESTS class.
                ObjComm.StartTestCase_V_1_3(11, CoilType.Coil_1, SectionID.TD_1_1_2_Section1314, false, true, null, false, -1, true, 0, false, false, 1);

                //Set the Length of Certificate Chain Segment To 64
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Length_of_Certificate_Chain_Segment_Value, 
                                                                                                64);
                

                // The segment length field has already been configured to 64 by this point, before
                // TestRun_Start is sent.
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Start, CoilType.Dut_Coil, true, true);
                ObjComm.WaitFor(500, null, false, 0);
                ObjComm.Pol_UserInteractions(TestAction.TestRun_Stop, CoilType.Coil_1, true, true);

                // Grading later reads AuthMsgList, so the CERTIFICATE message must arrive within
                // this wait to be graded.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, CoilType.Coil_1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return btestStatus;
        }

        /// <summary>
        /// Takes the full grading path when a helper exists; otherwise any result other than PASS
        /// becomes NOT_EXECUTED.
        /// </summary>
        public bool ValidateTest()
        {
            bool btestStatus = false;
            //If the validation list carries test results for validation the
            //logic shall bee executed else the the tester will let the user 
            //know of test failure due to lack of validation helpers.
            if (qIvalidationhelpers.Count > 0)
            {
                btestStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); //final test result            
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return btestStatus;
        }

        /// <summary>
        /// Grades the first CERTIFICATE message by the byte count of its decoded
        /// Certificate_Chain_Segment element, recorded in a single subtest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool btestStatus = false;
            QITestResult qiSubTest = new QITestResult("Verify the Length of Certificate Chain Segment", 1); //1.3.1.4 & 1.3.1.5

            try
            {
                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList; ;
                // Unlike the error-reply cases, there is no Requested_Message_Type filter here;
                // the first CERTIFICATE in the list is used.
                AuthMsg authMsg = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                if (authMsg != null)
                {
                    // Gets the decoded segment element through objhelper; a null result falls into
                    // the FAIL branch below.
                    QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.Certificate_Chain_Segment);
                    //Verify the Length of Certificate Chain Segment is in between 1 and 64
                    if (qIMsgElement != null && qIMsgElement.PayloadBytes.Count >= 1 && qIMsgElement.PayloadBytes.Count <= 64)
                    {
                        // Both bounds are inclusive. Example: 64 bytes passes and is reported as
                        // 64, while 0 or 65 bytes fails.
                        qiSubTest.UpdateTestResult(TestResult.PASS);
                        qiSubTest.UpdateTestDesc(string.Format("Length of Certificate Chain Segment is {0}", qIMsgElement?.PayloadBytes.Count));
                    }
                    else
                    {
                        // This branch covers a missing element, an empty segment and a segment
                        // longer than 64 bytes, all with one message.
                        qiSubTest.UpdateTestResult(TestResult.FAIL);
                        qiSubTest.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 64");
                    }
                }
                else
                {
                    // No CERTIFICATE message was captured, so the length cannot be checked and the
                    // result is NOT_EXECUTED.
                    qiSubTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qiSubTest.UpdateTestDesc("BSUT failed to send Certificate");
                }

                // The single subtest is added after whichever branch ran, and is skipped only when
                // an exception occurs before this point.
                qITest.AddTest(qiSubTest);
            }
            catch (System.Exception Ex)
            {
                // Logs the exception with the test case enum name and continues, so the method
                // returns false and adds no subtest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }

            return btestStatus;
        }

        /// <summary>
        /// Builds the same empty-element status message with 1 that the other classes pass to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
    }

}
