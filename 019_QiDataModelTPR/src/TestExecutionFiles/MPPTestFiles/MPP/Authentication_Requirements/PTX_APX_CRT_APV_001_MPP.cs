/*
 * Runs one authentication test case and judges the protocol version carried in the certificate
 * response. ExecuteTestcase decides whether authentication is supported, using the configuration
 * value or else an operator Yes/No prompt. If it is, it runs a ping-phase session on the
 * verification module and stores the captured messages as a validation helper. ValidateTest
 * continues only if that helper exists, and then calls ValidateSubTest, which finds the first
 * AUTH_RESP_MSG2 and passes it when its decoded major protocol version is 1. Outcomes are written
 * into testCase.TestResultObject, so ExecuteTestcase must run before ValidateTest.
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
    public class PTX_APX_CRT_APV_001_MPP : TCExecutionAbstract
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
                // A false configuration value is not final: only a Yes answer here sets the flag,
                // and any other answer leaves it false.
                resResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (resResult == DialogResult.Yes)
                {
                    IsPTxSupportsAuthentication = true;
                }
            }

            if (IsPTxSupportsAuthentication)
            {
                // Start_Service and the Stop_Service call below use the same test id, and both run
                // whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // An unselected case stores no helper, so ValidateTest later marks it
                // NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    CoilType iPadNo = CoilType.AC_VERIFICATION_MODULE;

                    ObjComm.startTestCase_MPP(1, iPadNo, MPP_TestCase_Phase.Ping_Phase, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.RetractPtx, CoilType.EPP1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.DeploySUT, iPadNo, true, true, false);

                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // ValidateTest reads only the first stored helper.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_NEGATIVE, iPadNo));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // This BLANK result survives validation, because no helper is stored and
                // ValidateTest leaves a BLANK result alone.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);

            }
            // Stays false on every path; the outcome is kept in TestResultObject.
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
                // With no helper, any result except BLANK is replaced by NOT_EXECUTED.
                if (testCase.TestResultObject.TestResult != TestResult.BLANK)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return bool_ReturnValue;
        }

        /// <summary>
        /// Validates the Authentication Protocol Version in the CERTIFICATE authentication response
        /// </summary>
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bool_ReturnValue = false;
        
            QITestResult AuthProtocolVersionInResponse =
            new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify Certificate Version"), 1);
            try
            {
                List<AuthMsg> CmdMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first AUTH_RESP_MSG2 from the stream server's authentication list;
                // Find gives null when none arrived.
                var certificateAuthResp = CmdMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.AUTH_RESP_MSG2);
                if (certificateAuthResp != null)
                {
                    var aph = ObjComm.objhelper.GetQIdecodedElement(certificateAuthResp.msgElements, MsgDecodedEnum.BS_AUTH_MSG2_AUTH_HEADER_MAJORAUTHPROTOCOLVER);
                    // A missing element gives null, and null == 1 is false, so the check fails; a
                    // DecodedVal of 1 passes and a DecodedVal of 2 fails.
                    if (aph?.DecodedVal == 1)
                    {
                        AuthProtocolVersionInResponse.UpdateTestResult(TestResult.PASS);
                        AuthProtocolVersionInResponse.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is 0x1");
                    }
                    else
                    {
                        AuthProtocolVersionInResponse.UpdateTestResult(TestResult.FAIL);
                        AuthProtocolVersionInResponse.UpdateTestDesc("Authentication Protocol Version in the CERTIFICATE authentication response is not 0x1");
                    }
                    // Timing runs from the first message's start to the last message's stop. If
                    // QiMsgs is empty, First throws, so the catch logs the error and AddTest is
                    // skipped.
                    ModuleHelperTPR.Map_TestResult_Timing(AuthProtocolVersionInResponse, certificateAuthResp.QiMsgs.First().dStartTime, certificateAuthResp.QiMsgs.Last().dStopTime);
                }
                else
                {
                    // No certificate response gives NOT_EXECUTED, not FAIL.
                    AuthProtocolVersionInResponse.UpdateTestResult(TestResult.NOT_EXECUTED);
                    AuthProtocolVersionInResponse.UpdateTestDesc("BSUT failed to send Certificate");
                }

                qITest.AddTest(AuthProtocolVersionInResponse);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bool_ReturnValue;
        }
        /// <summary>
        /// Builds a status message with an empty element list and 1 as its second argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            return new StatusMessage(msgElements, 1);
        }
    }
}
