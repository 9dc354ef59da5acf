using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using AppFrameWork;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using LordeLix;
using System.Runtime.ConstrainedExecution;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// TD_9_5_3_PTX_APX_CRT_UPE_003
    /// </summary>
    public class TD_9_5_3_PTX_APX_CRT_UPE_003 : iTestCase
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
        /// This method gives the Proprety to access messages values while executing testcase
        /// </summary>  
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// qIvalidationhelpers is used to validate the testcase
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        // create helper and comm objects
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
        public TD_9_5_3_PTX_APX_CRT_UPE_003()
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
            // ExecuteTestcase always returns this false; the outcome is carried by
            // testCase.TestResultObject and the validation helpers.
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
                // Any answer other than Yes leaves authentication unsupported, and the case is
                // marked Fail below.
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dialogResult == DialogResult.Yes)
                    isAuthenticationSupported = true;
            }

            // When unsupported, nothing is captured, so the helper list stays empty and
            // ValidateTest keeps the Fail.
            if (isAuthenticationSupported)
            {
                //start the Service
                ObjComm.Start_Service(testCase.TestId.ToString());

                // Stop_Service below runs whether or not the case is selected, which pairs it with
                // Start_Service.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // APX - UI mode
                    if (FWAppObj.FWHost.AppMode == AppModule.APX_ModularUI)
                    {
                        // MPP Module
                        CoilType dut = CoilType.APX_MPP;
                        // The trailing argument is 2 here and 1 in the GET_CERTIFICATE sibling
                        // case. The 2x3 call below likewise passes 3 where the sibling passes 2.
                        ObjComm.startTestCase_MPP((int)TestCaseEnum.PRxAuthGET_CERTIFICATEError, dut, MPP_TestCase_Phase.MPP_Controls, true, true, null, 2);
                        // MPP Module remote power ON
                        ObjComm.Pol_UserInteractions(TestAction.RemotePower, CoilType.ApexMain, true, true);
                        // Start of test instruction to UI message
                        ObjComm.Pol_UserInteractions(TestAction.StartTestConditionsMsg, dut, true, true);
                        // Modular UI mode waits up to 300 with an empty count-0 status message.
                        // 2x3 mode uses the 10-minute delay with AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Add empty StatusMessage
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, dut));
                    }
                    else
                    {
                        // APX 2x3 mode
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ApexFix, false);

                        // Start the test case with test parameters.
                        ObjComm.StartTestCase_V_1_3((int)TestCaseEnum.PRxAuthGET_CERTIFICATEError, CoilType.ApexFix, SectionID.SEC_All, false, true, null, false, -1, true, 0, false, false, 3);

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
                    }
                }
                // stop the Service
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // PTx does not support authentication
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // Fail is set here so that ValidateTest's Null branch, which skips results already
                // Fail, leaves it in place.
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

            // Only the first helper is validated; an empty list means no capture took place.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result left by the overload's sub-tests through UpdateTestResult.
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
        /// Works on the stream server's AuthMsgList rather than the qIvalidationhelper argument,
        /// and returns false on every path.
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
                AuthMsg QMessage = AFH.Find(x => x.AuthMsgType == AuthenticationMsgType.REG_CHALLENGE && x.msgElements.GetMsgElement(MsgDecodedEnum.GET_CERTIFICATE_PayloadLength).DecodedVal == 0x02);

                if (QMessage != null)
                {
                    // The response sub-test is timed from the request's first message start to its
                    // last message stop. An empty QiMsgs throws and falls into the catch.
                    ModuleHelperTPR.Map_TestResult_Timing(testResponse, QMessage.QiMsgs.First().dStartTime, QMessage.QiMsgs.Last().dStopTime);

                    // Null means no response paired with this request was found.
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

                            // Verify the msg header value
                            if (GetQMsg.Payload[0] == 0x17)
                            {
                                testErrorCode.TestResult = TestResult.PASS;
                                testErrorCode.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                testErrorCode.TestResult = TestResult.FAIL;
                                testErrorCode.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }

                            // Verify the Error Code value
                            if (GetQMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_ErrorCode).DecodedVal == (double)ErrorCode.InvalidMsg)
                            {
                                testErrorCode.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                testErrorCode.TestResult = TestResult.FAIL;
                                testErrorCode.UpdateTestDesc("Error code not set to 0x02");
                            }

                            // Verify the Error Data value
                            if (GetQMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_ErrorData).DecodedVal == 0x01)
                            {
                                testErrorCode.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                testErrorCode.TestResult = TestResult.FAIL;
                                testErrorCode.UpdateTestDesc("Error data not set to 0x01");
                            }

                            // The error sub-test is timed from the response's own first and last
                            // messages, separate from the request timing above.
                            ModuleHelperTPR.Map_TestResult_Timing(testErrorCode, GetQMsg.QiMsgs.First().dStartTime, GetQMsg.QiMsgs.Last().dStopTime);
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
                // Only logged; sub-tests already added remain on qITest.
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
