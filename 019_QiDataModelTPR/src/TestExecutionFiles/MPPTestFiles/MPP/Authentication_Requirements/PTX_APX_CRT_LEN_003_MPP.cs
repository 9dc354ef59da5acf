/*
 * Runs one authentication test case that sets two certificate length fields on the tester and then
 * checks that the certificate chain segment in the returned response holds between 1 and 256
 * bytes. ExecuteTestcase decides applicability from the configuration flag or an operator Yes/No
 * prompt. If the case applies and is selected, it runs a ping-phase session on the verification
 * module, applies the fields, retracts and deploys the PTx, and saves the captured messages as a
 * validation helper. ValidateTest calls ValidateSubTest only when that helper exists, and
 * otherwise downgrades the result. All outcomes land in testCase.TestResultObject, so execution
 * must precede validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using LordeLix;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Configuration;
using JSONMapperEngine;
using Newtonsoft.Json;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_LEN_003_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override Boolean ExecuteTestcase()
        {
            Boolean bool_ReturnValue = false;
            Boolean IsPTxSupportsAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<Boolean>(ESDFElement.GET_PTx_CAPABILITIES__ADVT__AUTHENTICATION_PROTOCOL_SUPPORT);
            DialogResult resResult = DialogResult.None;


            if (!IsPTxSupportsAuthentication)
            {
                // Shown only when configuration reports no support; a Yes answer enables the test,
                // and anything else leaves the case BLANK.
                resResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (resResult == DialogResult.Yes)
                {
                    IsPTxSupportsAuthentication = true;
                }
            }

            if (IsPTxSupportsAuthentication)
            {
                // Matched by the Stop_Service call below with the same test id; both run even if
                // the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected case adds no helper, so ValidateTest later records NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    CoilType iPadNo = CoilType.AC_VERIFICATION_MODULE;

                    ObjComm.startTestCase_MPP(3, iPadNo, MPP_TestCase_Phase.Ping_Phase, true, true);
                    // Sets AUTH_GET_CERTIFICATE_LENGTH_A8 to 1 and then
                    // AUTH_GET_CERTIFICATE_LENGTH to 0, both before the PTx is retracted and
                    // deployed; ValidateSubTest then accepts up to 256 bytes.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(
                       MsgDecodedEnum.AUTH_GET_CERTIFICATE_LENGTH_A8, 1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(
                        MsgDecodedEnum.AUTH_GET_CERTIFICATE_LENGTH, 0);

                    ObjComm.Pol_UserInteractions(TestAction.RetractPtx, CoilType.EPP1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.DeploySUT, iPadNo, true, true, false);

                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Only the first helper stored here is ever validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_NEGATIVE, iPadNo));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // The not-applicable outcome: ValidateTest keeps this BLANK result because it
                // finds no helper and BLANK is exempt.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);

            }
            // Always false; callers should read TestResultObject for the outcome.
            return bool_ReturnValue;
        }

        public override Boolean ValidateTest()
        {
            bool bool_ReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bool_ReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no helper, a non-BLANK result is replaced by NOT_EXECUTED.
                if (testCase.TestResultObject.TestResult != TestResult.BLANK)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return bool_ReturnValue;
        }

        /// <summary>
        /// Verify the Length of Certificate Chain Segment is in between 1 to 256
        /// </summary>
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bool_ReturnValue = false;

            QITestResult VerifyLengthCertificateCheckSegment =
                new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify the Length of Certificate Chain Segment"), 1);
            try
            {
                List<AuthMsg> CmdMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find yields the first AUTH_RESP_MSG2 in the stream server's list, or null if
                // none was received.
                var certificateAuthResp = CmdMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.AUTH_RESP_MSG2);
                if (certificateAuthResp != null)
                {
                    var LenOfCerChainSegment = ObjComm.objhelper.GetQIdecodedElement(certificateAuthResp.msgElements, MsgDecodedEnum.BS_AUTH_MSG2_AUTH_HEADER_CERTIFICATECHAIN_SEGMENT);
                    // Range 1 to 256 payload bytes: 256 passes, while 257 or 0 fails, and a
                    // missing element fails via the null check.
                    if (LenOfCerChainSegment != null && LenOfCerChainSegment.PayloadBytes.Count >= 1 && LenOfCerChainSegment?.PayloadBytes.Count <= 256)
                    {
                        VerifyLengthCertificateCheckSegment.UpdateTestResult(TestResult.PASS);
                        VerifyLengthCertificateCheckSegment.UpdateTestDesc(string.Format("Length of Certificate Chain Segment is {0}", LenOfCerChainSegment?.PayloadBytes.Count));
                    }
                    else
                    {
                        VerifyLengthCertificateCheckSegment.UpdateTestResult(TestResult.FAIL);
                        VerifyLengthCertificateCheckSegment.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 256");
                        // Maps timing from the first message's start to the last message's stop.
                        // An empty QiMsgs makes First throw, so the catch logs the error and
                        // AddTest is skipped.
                        ModuleHelperTPR.Map_TestResult_Timing(VerifyLengthCertificateCheckSegment, certificateAuthResp.QiMsgs.First().dStartTime, certificateAuthResp.QiMsgs.Last().dStopTime);
                    }

                   
                }
                else
                {
                    // Without a certificate response the check is NOT_EXECUTED rather than FAIL.
                    VerifyLengthCertificateCheckSegment.UpdateTestResult(TestResult.NOT_EXECUTED);
                    VerifyLengthCertificateCheckSegment.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(VerifyLengthCertificateCheckSegment);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bool_ReturnValue;
        }

        /// <summary>
        /// Returns a status message with an empty element list and 1 as its second argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            return new StatusMessage(msgElements, 1);
        }
    }
}
