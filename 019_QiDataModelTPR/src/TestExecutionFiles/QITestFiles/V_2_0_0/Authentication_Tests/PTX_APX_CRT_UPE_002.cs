/*
 * Runs an authentication test in which the tester sends a GET_CERTIFICATE request expected to
 * trigger an error, then checks the PTx's ERROR reply. ExecuteTestcase gates on the ESDF flag or a
 * Yes/No prompt, captures messages in one of two mode-specific sequences, and stores them in
 * qIvalidationhelpers. Unlike the GET_DIGESTS test, this one does not switch tester caching.
 * ValidateTest passes the first stored helper to ValidateSubTest, which finds the request and its
 * reply in ObjComm.m_StrmSrv.AuthMsgList. It records test1 for whether an ERROR came back and
 * test2 for that reply's header, code and data.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using TelroTraTPR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CRT_UPE_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        { }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool executionStatus = false;
            bool isAuthenticationAvailableInPTx = false;

            // The prompt below runs only when this flag is false, and a Yes answer overrides it.
            isAuthenticationAvailableInPTx = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.BasicElement_AuthenticationProtocolSupport);

            DialogResult result = DialogResult.None;
            if (isAuthenticationAvailableInPTx == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                if (result == DialogResult.Yes)
                    isAuthenticationAvailableInPTx = true;
            }
            if (isAuthenticationAvailableInPTx == true)
            {
                // Capture runs under the test id, and Stop_Service with the same id follows
                // whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // When the test case is not selected, nothing is captured and no helper is added.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.ReceiverModule)
                    {
                        CoilType mppCoil = CoilType.BaseCoil_A12;
                        // The call matches the GET_DIGESTS variant's MPP start apart from the two
                        // trailing arguments, null and 1.
                        ObjComm.startTestCase_MPP(6, mppCoil, MPP_TestCase_Phase.ExecutionPhase0, true, true, null, 1);
                        ObjComm.Pol_UserInteractions(TestAction.ActionCoilPrompt, CoilType.Apex_AL_Sim, true);
                        ObjComm.Pol_UserInteractions(TestAction.ActionOKP, mppCoil, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_PTX_CERT, mppCoil));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Certification_AL_1Coil_Ref, false, true);
                        // StartTestCase_V_1_3 takes the same 9 and coil as the GET_DIGESTS
                        // variant, followed here by a longer argument list ending in 2.
                        ObjComm.StartTestCase_V_1_3(9, CoilType.Certification_AL_1Coil_Ref, SectionID.Reserved_OverAllCompliance, false, true, null, false, -1, true, 0, false, false, 2);
                        ObjComm.Pol_UserInteractions(TestAction.ActionCoilPrompt, CoilType.Apex_AL_Sim, true);
                        // Only this branch pauses with WaitFor(500) between the coil prompt and
                        // OKP.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ActionOKP, CoilType.Certification_AL_1Coil_Ref, true);
                        // The non-receiver wait uses the ten-minute delay parameter and the
                        // Discard message from AddStatusMsgs, while the receiver wait uses 300 and
                        // a code-0 message.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_PTX_CERT, CoilType.Certification_AL_1Coil_Ref));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // On the NA path no service starts and nothing is captured, so ValidateTest gets
                // no helper from this run.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }


            return executionStatus;
        }

        /// <summary>
        /// Only the first helper is validated, and its result is re-applied. With no helper and a
        /// result other than NOT_EXECUTED, the test becomes MarkForReview.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validatedSuccessfully = false;

            #region Minimum Test case compliance
            if (qIvalidationhelpers.Count > 0)
            {
                validatedSuccessfully = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            #endregion
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MarkForReview);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return validatedSuccessfully;
        }
        /// <summary>
        /// test2 is created up front but is added only when the PTx reply is an ERROR message.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validatedSuccessfully = false;

            QITestResult test1 = new QITestResult("Verify Response of GET_CERTIFICATE", 1);
            QITestResult test2 = new QITestResult("Verify ERROR CODE", 2);

            try
            {
                var authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Only a GET_CERTIFICATE whose ERROR_Requestedheader element decodes to 2
                // qualifies; a GET_CERTIFICATE without that value is ignored.
                var ERROR_GET_CERTIFICATE = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE && (x.msgElements.GetMsgElement(MsgDecodedEnum.ERROR_Requestedheader).DecodedVal == 2));
                if (ERROR_GET_CERTIFICATE != null)
                {
                    #region Minimum Test case compliance
                    // The request's timing goes onto test1 before the reply is checked, so every
                    // test1 outcome keeps it.
                    ModuleHelperTPR.Map_TestResult_Timing(test1, ERROR_GET_CERTIFICATE.QiMsgs.First().dStartTime, ERROR_GET_CERTIFICATE.QiMsgs.Last().dStopTime);
                    var error = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, ERROR_GET_CERTIFICATE);
                    // A missing reply and a non-ERROR reply both end test1 as NotCompliant, and
                    // test2 is then never added.
                    if (error != null)
                    {
                        if (error.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            test1.UpdateTestResult(TestResult.Compliant);
                            test1.UpdateTestDesc("PTx initiated Error response for GET_CERTIFICATE");
                            qITest.AddTest(test1, true);

                            // Each of the three checks below adds its line to the description.
                            // Only the header check sets Compliant, so any failing check decides
                            // the final test2 outcome.
                            test2.UpdateTestResult(TestResult.Compliant);
                            // Payload[0] is the first reply byte. For example, header 0x17, code
                            // 0x01 and data 0x01 make test2 NotCompliant through the code check
                            // alone.
                            if (error.Payload[0] == 0x17)
                            {
                                test2.TestResult = TestResult.Compliant;
                                test2.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                test2.TestResult = TestResult.NotCompliant;
                                test2.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            if (error.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 0x02)
                            {
                                test2.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                test2.TestResult = TestResult.NotCompliant;
                                test2.UpdateTestDesc("Error code not set to 0x02");
                            }
                            if (error.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0x01)
                            {
                                test2.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                test2.TestResult = TestResult.NotCompliant;
                                test2.UpdateTestDesc("Error data not set to 0x01");
                            }
                            // test2 is timed from the ERROR reply's own Qi messages.
                            ModuleHelperTPR.Map_TestResult_Timing(test2, error.QiMsgs.First().dStartTime, error.QiMsgs.Last().dStopTime);
                            qITest.AddTest(test2, true);
                        }
                        else
                        {
                            test1.UpdateTestResult(TestResult.NotCompliant);
                            test1.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                            qITest.AddTest(test1, true);
                        }

                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.NotCompliant);
                        test1.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                        qITest.AddTest(test1, true);
                    }
                    #endregion
                }
                else
                {
                    // If the tester's qualifying request is absent, the setup is in doubt, hence
                    // MarkForReview.
                    test1.UpdateTestResult(TestResult.MarkForReview);
                    test1.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                    qITest.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and add no subtest, though test1 may already have
                // been added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return validatedSuccessfully;
        }

        /// <summary>
        /// Returns an element-free status message with the Discard code, used only by the
        /// non-receiver wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgElementlist = new List<StatusMessageElement>();
            return new StatusMessage(StsMsgElementlist, (int)StatusMessageEnum.Discard);
        }
    }
}
