using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Verify_That_The_PTx_Rejects_An_Authentication_CHALLENGE_Response_When_The_ERROR_CODE_Payload_Is_Set_To_0x01
    /// </summary> 
    public class TD_9_6_9_PTX_APX_CRT_IRE_CHA_002 : iTestCase
    {



        /// <summary>
        /// This method gives the attributes of the testcase
        /// </summary>       
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This method gives the Property to access messages values while executing testcase
        /// </summary>  
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ValidationHelper is used to validate the testcase
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        // create test object 
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        ///  Presents a Test case
        /// </summary>
        /// <example>Setup the appropriate test condition and call test case execute method. Also, modify the test case
        /// step by step.
        /// </example> 
        public TD_9_6_9_PTX_APX_CRT_IRE_CHA_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This method is used to Execute the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // ExecuteTestcase always returns this false; the outcome is reported through
            // testCase.TestResultObject and the captured validation helpers instead.
            bool result = false;
            //Note as of 03/03/2026: authentication support applicable only for APX PTx.
            
            /** PTx authentication support
                           * Flag exist in profile XML and UI config as part of FOD discovery from APX 26.0
                           * If flag define in profile XML
                           * skip execution and validatetest
                           */
            bool isAuthenticationSupported = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult dialogResult = DialogResult.None;
            if (!isAuthenticationSupported)
            {
                // Any answer other than Yes, including closing the dialog, leaves authentication
                // unsupported and sends the run to the Fail branch below.
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dialogResult == DialogResult.Yes)
                    isAuthenticationSupported = true;
            }

            // When unsupported, no service starts and nothing is captured, so qIvalidationhelpers
            // stays empty and ValidateTest keeps the Fail set in the else branch.
            if (isAuthenticationSupported)
            {
                //start the Service
                ObjComm.Start_Service(testCase.TestId.ToString());

                // Start_Service and Stop_Service bracket this block, so the service is stopped
                // even when the case is not selected.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Default is 3. Only slot 8 changes it, to 2; slot 0 and every other slot keep
                    // 3. The value is passed to the authentication field configuration in both
                    // modes.
                    int expectedResponse = 3;  // authentication support available only for FOD-1
                    if (QIHelper.DUTslotNumber != 0)
                    {
                        if (QIHelper.DUTslotNumber == 8)
                            expectedResponse = 2;
                    }

                    // APX - UI mode
                    if (FWAppObj.FWHost.AppMode == AppModule.APX_ModularUI)
                    {
                        // MPP Module
                        CoilType dut = CoilType.APX_MPP;
                        // Authentication fields and caching are set after the test case starts and
                        // before remote power ON, so they apply to the exchange that follows
                        // power-up.
                        ObjComm.startTestCase_MPP((int)TestCaseEnum.PRxAuthCHALLENGEResponseWithErrorCode0x01, dut, MPP_TestCase_Phase.MPP_Controls, true, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.CHALLENGE_AuthenticationTypeTransactionId, expectedResponse);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // MPP Module remote power ON
                        ObjComm.Pol_UserInteractions(TestAction.RemotePower, CoilType.ApexMain, true, true);
                        // Start of test instruction to UI message
                        ObjComm.Pol_UserInteractions(TestAction.StartTestConditionsMsg, dut, true, true);
                        // Modular UI mode waits with a 300 limit and an empty status message of
                        // count 0. 2x3 mode uses the 10-minute delay and the count-1 message from
                        // AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Add empty StatusMessage
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, dut));
                    }
                    else
                    {
                        // APX 2x3 mode
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ApexFix, false);
                        // Start the test case with test parameters.
                        ObjComm.StartTestCase_V_1_3((int)TestCaseEnum.PRxAuthCHALLENGEResponseWithErrorCode0x01, CoilType.ApexFix, SectionID.SEC_All, false, true, null, false, -1, true, 0, false, false, 2);

                        // 2x3 mode uses the non-V2_0 configuration call with AuthenticationMsgs,
                        // while Modular UI mode uses the V2_0 call with the CHALLENGE
                        // transaction-id field.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.AuthenticationMsgs, expectedResponse);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        // To handle WPC1.3 messages
                        ObjComm.Pol_UserInteractions(TestAction.RemotePower, CoilType.ApexMain, true, true);
                        // A 500 wait separates remote power ON from the start-of-test message in
                        // 2x3 mode only.
                        ObjComm.WaitFor(500);
                        // Start of test instruction to UI message
                        ObjComm.Pol_UserInteractions(TestAction.StartTestConditionsMsg, CoilType.ApexFix, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Add empty StatusMessage
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.ApexFix));
                        // Caching is switched off again only in 2x3 mode, after the messages have
                        // been collected.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                // stop the Service
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // PTx does not support authentication
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // Fail is set here so that ValidateTest, which only writes Null when the result is
                // not Fail, keeps this outcome.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return result;
        }

        /// <summary>
        /// This method is used to Validate the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            // The list is empty when the case was not selected or authentication was unsupported.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the overload's sub-tests left on the object, so it is
                // pushed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NONE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return result;
        }

        /// <summary>
        /// Reads messages from the stream server's AuthMsgList; the qIvalidationhelper argument is
        /// not read here, and the method returns false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult testResponse = new QITestResult("Verify Response of CHALLENGE", 1);
            QITestResult testErrorCode = new QITestResult("Verify ERROR CODE", 2);
            try
            {
                // Get authentication msgs
                List<AuthMsg> AFH = ObjComm.m_StrmSrv.AuthMsgList;

                // Retrieve the CHALLENGE request from the authentication message list
                AuthMsg QMessage = AFH.Find(x => x.AuthMsgType == AuthenticationMsgType.REG_CHALLENGE);
                if (QMessage != null)
                {
                    // Null means no response to this request was found in the list.
                    AuthMsg GetQMsg = ObjComm.objhelper.GetAuthMsgResponse(AFH, QMessage);
                    if (GetQMsg != null)
                    {
                        // PTx responds with ERROR message
                        if (GetQMsg.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            testResponse.UpdateTestResult(TestResult.PASS);
                            testResponse.UpdateTestDesc("PTx initiated Error response for CHALLENGE");
                            qITest.AddTest(testResponse);

                            // Pass the test case
                            testErrorCode.UpdateTestResult(TestResult.PASS);

                            // DecodedVal is a double, so the enum is cast to double for the
                            // comparison. Only this one check can turn the error code sub-test to
                            // Fail.
                            if (GetQMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_ErrorCode).DecodedVal != (double)ErrorCode.UnsupportedTransactionID)
                            {
                                testErrorCode.TestResult = TestResult.FAIL;
                                testErrorCode.UpdateTestDesc("Error code not set to 0x01");
                            }

                            if (testErrorCode.TestResult == TestResult.PASS)
                                testErrorCode.UpdateTestDesc("Error code set to 0x01");

                            qITest.AddTest(testErrorCode);

                        }
                        else
                        {
                            // Fail the test case to response
                            testResponse.UpdateTestResult(TestResult.FAIL);
                            testResponse.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                            qITest.AddTest(testResponse);
                        }
                    }
                    else
                    {
                        // PTx did not send any response.
                        testResponse.UpdateTestResult(TestResult.FAIL);
                        testResponse.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                        qITest.AddTest(testResponse);
                    }

                }
                else
                {
                    // Fail the test case to response
                    testResponse.UpdateTestResult(TestResult.NONE);
                    testResponse.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(testResponse);
                }
            }
            catch (Exception excep)
            {
                // Exceptions are only logged. Sub-tests added before the throw stay on qITest, and
                // the caller still re-applies the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + excep?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Status message with no elements and a count of 1, used as the wait criterion in 2x3
        /// mode.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements, 1);
        }
    }
}
