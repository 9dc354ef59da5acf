/*
 * Checks that a power transmitter answers the authentication CHALLENGE with challenge sequence 2
 * with a CHALLENGE error response carrying a fixed header, error code and error data.
 * ExecuteTestcase gets consent, runs the MPP authentication phase with two extra arguments, waits
 * with an empty status message of its own, and stores the capture. ValidateTest passes the first
 * helper to ValidateSubTest. ValidateSubTest searches the full captured authentication message
 * list, finds the response with GetAuthMsgResponse, and records itest1 for the response type and
 * itest2 for its contents, each with start and stop times.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_UPE_003_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this class never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // The configured value decides consent first; the Yes/No prompt is shown only when it
            // is false.
            bool empConsent = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.QITestSuiteTclAuthAPImodel, null);
            DialogResult dlgRes = DialogResult.None;
            if (!empConsent)
            {
                dlgRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (dlgRes == DialogResult.Yes)
                    empConsent = true;

            }
            if (empConsent)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType ptCoil = CoilType.PTU_A11;
                    // Differs from the other authentication tests in its first constant and its
                    // two trailing arguments, null and 2. No caching is toggled in this test.
                    ObjComm.startTestCase_MPP(6, ptCoil, MPP_TestCase_Phase.Phase3_2_4_Power_Tx_Supporting_Authentication_5W, true, true, null, 2);
                    //wait till user places APx on the PTx
                    ObjComm.Pol_UserInteractions(TestAction.Trigger_UserAction, CoilType.PRU_Base, true, true);
                    // place the APX on to Coil A11.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_UserAction, ptCoil, true, true);
                    // Waits with a fixed 300 and a new empty status message built with 0, rather
                    // than the one from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));//APX places on the coil
                    //compile  all the msgs of test execution for Validation 
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.异Milli_Sec, ptCoil));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without consent, the test is FAIL, and ValidateTest keeps it because no helper
                // was stored.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return status;
        }

        public override bool ValidateTest()
        {
            {
                bool status = false;


                // Only the first stored helper is passed on. With none, the result is
                // TestNotSupported unless it is already FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
                return status;
            }
        }


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                //for subtest Step 1
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of CHALLENGE", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify ERROR CODE", 2);
                //step 1: PTx transmit Authentication msg with invalid signature and PTx initiate an error response msg with Error code 0x02 i.e "Challenge response packet is not formed properly"
                List<AuthMsg> msgsSeq1 = ObjComm.m_StrmSrv.AuthMsgList;

                // Searches the whole authentication message list, not just messages after the
                // helper's execution count, and takes the first CHALLENGE whose decoded
                // CHALLENGE_SEQ is 2.
                AuthMsg chall_Req = msgsSeq1.Find(x => x.AuthMsgType == AuthenticationMsgType.SNDN_AUTH_CHALLENGE && x.msgElements.GetMsgElement(MsgDecodedEnum.CHALLENGE_SEQ).DecodedVal == 2);

                if (chall_Req != null)
                {
                    // Records the request's timing, from the start of its first message to the
                    // stop of its last.
                    ModuleHelperTPR.Map_TestResult_Timing(itest1, chall_Req.QiMsgs.First().dStartTime, chall_Req.QiMsgs.Last().dStopTime);
                    // The response is looked up in the same message list as the request.
                    var chall_Resp = ObjComm.objhelper.GetAuthMsgResponse(msgsSeq1, chall_Req);
                    if (chall_Resp != null)
                    {
                        // Only a CHALLENGE error response passes itest1. Any other response type,
                        // or no response, fails it.
                        if (chall_Resp.AuthMsgType == AuthenticationMsgType.SNDN_AUTH_CHALLENGE_ERROR)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("PTx initiated Error response for CHALLENGE", -1);
                            qITest.AddTest(itest1);

                            // Three checks follow; only the header check sets a Pass, so any
                            // failing check decides the final result of itest2.
                            itest2.UpdateTestResult(TestResult.PASS);
                            // Payload byte 0 is the authentication message header and must be
                            // 0x17.
                            if (chall_Resp.Payload[0] == 0x17)
                            {
                                itest2.TestResult = TestResult.PASS;
                                itest2.UpdateTestDesc("Authentication Message header set to 0x17", -1);
                            }
                            else
                            {
                                itest2.TestResult = TestResult.FAIL;
                                itest2.UpdateTestDesc("Authentication Message header not set to 0x17", -1);
                            }
                            // Error code must decode to 2 and error data to 1. For example, header
                            // 0x17, code 2 and data 3 ends as FAIL with three descriptions: header
                            // set, code set, data not set.
                            if (chall_Resp.msgElements.GetMsgElement(MsgDecodedEnum.RSP_ERROR_CODE).DecodedVal == 2)
                            {
                                itest2.UpdateTestDesc("Error code set to 0x02", -1);
                            }
                            else
                            {
                                itest2.TestResult = TestResult.FAIL;
                                itest2.UpdateTestDesc("Error code not set to 0x02", -1);
                            }
                            if (chall_Resp.msgElements.GetMsgElement(MsgDecodedEnum.RSP_ERROR_DATA).DecodedVal == 1)
                            {
                                itest2.UpdateTestDesc("Error data set to 0x01", -1);
                            }
                            else
                            {
                                itest2.TestResult = TestResult.FAIL;
                                itest2.UpdateTestDesc("Error data not set to 0x01", -1);
                            }
                            // Timing for itest2 spans the response's first to last message.
                            ModuleHelperTPR.Map_TestResult_Timing(itest2, chall_Resp.QiMsgs.First().dStartTime, chall_Resp.QiMsgs.Last().dStopTime);
                            qITest.AddTest(itest2);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                            qITest.AddTest(itest1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                        qITest.AddTest(itest1);
                    }
                }
                else
                {
                    // When no sequence-2 challenge is found, only itest1 is added, as
                    // TestNotSupported.
                    itest1.UpdateTestResult(TestResult.TestNotSupported);
                    itest1.UpdateTestDesc("Challenge request sequence was not found", -1);
                    qITest.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only. The test result keeps whatever subtests were added
                // before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }
        #region Execution Phase wait time period
        /// <summary>
        /// Builds a status message with an empty element list and the value 1. ExecuteTestcase here
        /// builds its own with 0 instead.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> waitUntilStatusMsgs = new List<StatusMessageElement>();

            StatusMessage outMsg = new StatusMessage(waitUntilStatusMsgs, 1);
            return outMsg;
        }
        #endregion
    }
}
