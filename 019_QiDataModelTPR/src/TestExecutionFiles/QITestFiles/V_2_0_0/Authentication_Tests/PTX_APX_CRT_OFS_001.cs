/*
 * Runs an authentication compliance test in which the tester sends GET_CERTIFICATE with its offset
 * fields set, then checks that the PTx answers with certificate data. ExecuteTestcase decides
 * whether the test applies, from the ESDF setting or a Yes/No prompt, and drives the tester
 * through one of two mode-specific sequences. It then stores the captured messages as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest later passes the first stored helper to
 * ValidateSubTest. ValidateSubTest reads the decoded authentication messages from
 * ObjComm.m_StrmSrv.AuthMsgList, not from the helper. Start_Service and Stop_Service bracket all
 * capture work, keyed by the same test id.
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
    public class PTX_APX_CRT_OFS_001 : TCExecutionAbstract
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

            // The ESDF flag is read first, and the prompt below appears only when it is false: a
            // Yes answer overrides a false setting, and a true setting skips the question.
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
                // Capture starts here under the test id; the Stop_Service call further down uses
                // the same id and runs whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected test case captures nothing and adds no entry to
                // qIvalidationhelpers.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Receiver mode uses the MPP start sequence on BaseCoil_A12; the other mode
                    // selects Certification_AL_1Coil_Ref and uses StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.ReceiverModule)
                    {
                        CoilType mppCoil = CoilType.BaseCoil_A12;
                        ObjComm.startTestCase_MPP(3, mppCoil, MPP_TestCase_Phase.ExecutionPhase0, true, true);
                        // High byte 6 and low byte 0 make the offset (6 << 8) | 0 = 0x600, the
                        // value ValidateSubTest requires. In this branch the fields are set after
                        // the MPP start call, through the _V2_0 method.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.GET_CERTIFICATE_Offset_High, 6);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.GET_CERTIFICATE_Offset_Low, 0x00);
                        ObjComm.Pol_UserInteractions(TestAction.ActionCoilPrompt, CoilType.Apex_AL_Sim, true);
                        ObjComm.Pol_UserInteractions(TestAction.ActionOKP, mppCoil, true);
                        // This branch waits with 300 and an empty status message built with code
                        // 0. The other branch waits with the ten-minute delay parameter and
                        // AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // The captured messages are stored with the subtest id and the coil used,
                        // so that ValidateTest can pick them up.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_PTX_CRT_OFFSET_TO_A13_CERTIFICATE, mppCoil));
                    }
                    else
                    {
                        // In this branch the coil is selected and both offset fields are set
                        // before StartTestCase_V_1_3 starts. The non-_V2_0 configuration method is
                        // used, with the same values 6 and 0.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Certification_AL_1Coil_Ref, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.GET_CERTIFICATE_Offset_High, 6);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.GET_CERTIFICATE_Offset_Low, 0x00);
                        ObjComm.StartTestCase_V_1_3(13, CoilType.Certification_AL_1Coil_Ref, SectionID.Reserved_OverAllCompliance, true);
                        ObjComm.Pol_UserInteractions(TestAction.ActionCoilPrompt, CoilType.Apex_AL_Sim, true);
                        // Only this branch pauses with WaitFor(500) between the coil prompt and
                        // the OKP interaction.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ActionOKP, CoilType.Certification_AL_1Coil_Ref, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_PTX_CRT_OFFSET_TO_A13_CERTIFICATE, CoilType.Certification_AL_1Coil_Ref));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // On the NA path no service is started and nothing is captured.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return executionStatus;
        }

        /// <summary>
        /// Only the first helper is validated, even if more were stored. The UpdateTestResult call
        /// re-applies whatever result ValidateSubTest left on the test result object. If nothing
        /// was captured while the result is not NOT_EXECUTED, the test is marked for review
        /// instead.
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
        /// test_OFS judges the offset in the tester's request, and test1 judges the PTx's reply.
        /// test1 is added only after a matching offset, or from the catch block.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validatedSuccessfully = false;

            QITestResult test_OFS = new QITestResult("Verify GET_CERTIFICATE 1", 1);
            QITestResult test1 = new QITestResult("Verify Response of GET_CERTIFICATE 1", 2);

            try
            {
                var authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first GET_CERTIFICATE in the list, and any later ones are
                // ignored.
                var getCertificateMsg = authMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);

                if (getCertificateMsg != null)
                {
                    var GET_CERTIFICATE_Offset_High = getCertificateMsg.msgElements.GetMsgElement(MsgDecodedEnum.GET_CERTIFICATE_Offset_High);
                    var GET_CERTIFICATE_Offset_Low = getCertificateMsg.msgElements.GetMsgElement(MsgDecodedEnum.GET_CERTIFICATE_Offset_Low);
                    // The high element is shifted left eight bits and ORed with the low one. For
                    // example, 0x06 and 0x00 give 0x600 and pass, while 0x06 and 0x01 give 0x601
                    // and go to the MarkForReview branch.
                    int _OFS = (GET_CERTIFICATE_Offset_High.ParamValue << 8) | GET_CERTIFICATE_Offset_Low.ParamValue;
                    if (_OFS == 0x600)
                    {
                        test_OFS.UpdateTestResult(TestResult.Compliant);
                        test_OFS.UpdateTestDesc("GET CERTIFICATE message with offset set to 0x600 was found at " + StaticHelpers.FormatTime(getCertificateMsg.dStartTime, Units.SECONDS));
                        // The timing spans from the first to the last underlying Qi message; an
                        // empty QiMsgs list makes First() throw, which lands in the catch block.
                        ModuleHelperTPR.Map_TestResult_Timing(test_OFS, getCertificateMsg.QiMsgs.First().dStartTime, getCertificateMsg.QiMsgs.Last().dStopTime);
                        qITest.AddTest(test_OFS, true);

                        // A reply of any type other than CERTIFICATE is treated like no reply:
                        // test1 becomes NotCompliant.
                        AuthMsg response = ObjComm.objhelper.GetAuthMsgResponse(authMsgs, getCertificateMsg);
                        if (response != null && response.AuthMsgType == AuthenticationMsgType.CERTIFICATE)
                        {
                            QIMsgElement certificate = ObjComm.objhelper.GetQIdecodedElement(response.msgElements, MsgDecodedEnum.CERTIFICATE_CertChain);
                            // A missing CertChain element or an empty payload is a setup problem,
                            // so it is MarkForReview rather than NotCompliant, and test1 then gets
                            // no timing.
                            if ((certificate == null) || (certificate.PayloadBytes.Count < 1))
                            {
                                test1.UpdateTestResult(TestResult.MarkForReview);
                                test1.UpdateTestDesc("PRODUCT UNIT CERTIFICATE message was not found, verify setup and rerun");
                            }
                            else
                            {
                                // The check looks only at the first two payload bytes, 0x30 or
                                // 0x31 followed by 0x82; a single byte is NotCompliant.
                                if (certificate.PayloadBytes.Count >= 2 && ((certificate.PayloadBytes[0] == 0x30) && (certificate.PayloadBytes[1] == 0x82) || ((certificate.PayloadBytes[0] == 0x31) && (certificate.PayloadBytes[1] == 0x82))))
                                {
                                    test1.UpdateTestResult(TestResult.Compliant);
                                    test1.UpdateTestDesc("Certificate response contains requested part of product unit certificate");
                                }
                                else
                                {
                                    test1.UpdateTestResult(TestResult.NotCompliant);
                                    test1.UpdateTestDesc("Certificate response does not contains requested part of product unit certificate");
                                }
                                // Timing is mapped for both the Compliant and the NotCompliant
                                // outcome of the byte check.
                                ModuleHelperTPR.Map_TestResult_Timing(test1, response.QiMsgs.First().dStartTime, response.QiMsgs.Last().dStopTime);
                            }
                        }
                        else
                        {
                            test1.UpdateTestResult(TestResult.NotCompliant);
                            test1.UpdateTestDesc("Valid GET CERTIFICATE response was not found");
                        }
                        qITest.AddTest(test1, true);
                    }
                    else
                    {
                        // An offset other than 0x600 means the tester did not send the intended
                        // request, so only test_OFS is added and the reply is never examined.
                        test_OFS.UpdateTestResult(TestResult.MarkForReview);
                        test_OFS.UpdateTestDesc("Offset not set to 0x600 in GET CERTIFICATE message, verify setup and rerun");
                        qITest.AddTest(test_OFS, true);
                    }

                }
                else
                {
                    test_OFS.UpdateTestResult(TestResult.MarkForReview);
                    test_OFS.UpdateTestDesc("GET CERTIFICATE was not found , verify setup and rerun");
                    qITest.AddTest(test_OFS, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and test1 is added as MarkForReview. test_OFS may
                // already be in qITest if the failure came after it was added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
                test1.UpdateTestResult(TestResult.MarkForReview);
                test1.UpdateTestDesc("Could not validate GET CERTIFICATE messages, verify setup and rerun");
                qITest.AddTest(test1, true);
            }
            return validatedSuccessfully;
        }

        /// <summary>
        /// Builds a status message with no elements and the Discard code; only the non-receiver
        /// wait uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StsMsgElementlist = new List<StatusMessageElement>();
            return new StatusMessage(StsMsgElementlist, (int)StatusMessageEnum.Discard);
        }
    }
}
