/*
 * Drives one MPP authentication compliance case in which the tester's authentication fields are
 * reconfigured and the PTx must answer a GET_CERTIFICATE request with ERROR code 0x01 and data
 * 0x00. ExecuteTestcase first confirms authentication support, either from the ESDF setting or
 * from an operator prompt. It then runs the MPP sequence with coil moves between service start and
 * stop, and stores one QIvalidationhelper. ValidateTest needs that helper, so ExecuteTestcase must
 * run first. ValidateTest calls ValidateSubTest, which reads the authentication messages held by
 * ObjComm's stream service and adds one GET_CERTIFICATE sub-result to the test result.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_IRE_003_MPP : TCExecutionAbstract
    {        
        #region Memebers       


        #endregion  Memebers

        #region PreExecutionCheck
        public override void PreExecutionCheck()
        {
        }
        #endregion
        #region Pre-ValidationCheck
        public override bool PreValidationCheck()
        {

            return true;
        }

        #endregion
        #region ExecuteTestcase
        public override bool ExecuteTestcase()
        {
            // Status is never changed, so this method returns false on every path; the outcome is
            // recorded on testCase.TestResultObject instead.
            bool Status = false;
            // When the ESDF flag is false the operator is asked, and a Yes sets only this local
            // value, so the configuration itself is not changed.
            bool m_SupportAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            DialogResult UserInput = DialogResult.None;

            if (!m_SupportAuthentication)
            {
                UserInput = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (UserInput == DialogResult.Yes)
                    m_SupportAuthentication = true;
            }

            if (m_SupportAuthentication)
            {

                // Start_Service and Stop_Service bracket the block even when the test is not
                // selected, so the service is stopped on every non-throwing path.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // An unselected test captures nothing, which leaves qIvalidationhelpers empty, and
                // ValidateTest then reports Invalid.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType ct = CoilType.MPP;
                    // Runs MPP sequence 5 from the ping phase. The data payload field is changed
                    // before the receiver moves onto TX1, and the payload and version fields are
                    // set after that move and before the receiver is removed.
                    ObjComm.startTestCase_MPP(5, ct, MPP_TestCase_Phase.PING_PHASE);
                    //Set Authentication Message as PTx does not support Authentication
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.AuthenticationDataPayload, 64);
                    ObjComm.Pol_UserInteractions(TestAction.Move, CoilType.TX1);
                    //Change the Authentication Payload to default payload
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.AuthenticationPayload, 7);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_version, 192);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, ct);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // One helper is stored per run, and ValidateTest reads only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_WPC, ct));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return Status;
        }
        #endregion ExecuteTestcase

        #region ValidateTest
        public override bool ValidateTest()
        {
            bool Status = false;
            // An empty list means nothing was captured, either because the test was not selected
            // or because authentication support was denied.
            if (qIvalidationhelpers.Count > 0)
            {
                // The helper is passed along, but ValidateSubTest reads ObjComm's authentication
                // message list instead and adds its sub-result to the main result object.
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps the FAIL set by ExecuteTestcase when authentication is unsupported, so
                // only an unselected run becomes Invalid.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return Status;
        }
        #endregion ValidateTest
        #region ValidateSubTest
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Status = false;
            QITestResult qIGetCert = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of GET_CERTIFICATE", 1);

            try
            {
                // Find returns the first match in list order, or null, so only the first
                // GET_CERTIFICATE in the capture is judged.
                List<AuthMsg> lstAuth = ObjComm.m_StrmSrv.AuthMsgList;
                AuthMsg GetCertificate = lstAuth.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    #region Timeing
                    // qIGetCert timing is mapped up to three times: for the request, then for the
                    // later ERROR, then for the response returned by GetAuthMsgResponse. First()
                    // throws on an empty QiMsgs list, which ends in the catch below.
                    ModuleHelperTPR.Map_TestResult_Timing(qIGetCert, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    #endregion
                    // The strict greater-than means an ERROR that starts at the same time as the
                    // request is not counted.
                    AuthMsg lastAction = lstAuth.Find(x => x.AuthMsgType == AuthenticationMsgType.ERROR && x.dStartTime > GetCertificate.dStartTime);    // Verify if an Error is sent after Get Certificate
                    if (lastAction != null)
                    {
                        #region Timeing
                        ModuleHelperTPR.Map_TestResult_Timing(qIGetCert, lastAction.QiMsgs.First().dStartTime, lastAction.QiMsgs.Last().dStopTime);
                        #endregion

                        // Only this paired response is decoded for code and data; lastAction only
                        // shows that some ERROR followed the request.
                        AuthMsg errMsg = ObjComm.objhelper.GetAuthMsgResponse(lstAuth, GetCertificate);    //Get Certificate Response


                        if ((errMsg != null) && (errMsg.AuthMsgType == AuthenticationMsgType.ERROR))
                        {
                            // PTx shall reply with Error Code=0x01 and Error Data=0x00.
                            if (errMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 0x01 && errMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0x00)
                            {
                                qIGetCert.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                qIGetCert.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qIGetCert.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                qIGetCert.UpdateTestResult(TestResult.FAIL);
                            }
                            #region Timeing
                            ModuleHelperTPR.Map_TestResult_Timing(qIGetCert, errMsg.QiMsgs.First().dStartTime, errMsg.QiMsgs.Last().dStopTime);
                            #endregion

                        }
                        else
                        {
                            qIGetCert.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            qIGetCert.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else // If no Error found after Get Certificate
                    {
                        // Uses the same FAIL text as the branch above, so the report does not
                        // distinguish "no later ERROR" from "the paired response was not an
                        // ERROR".
                        qIGetCert.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        qIGetCert.UpdateTestResult(TestResult.FAIL);
                    }

                }
                else
                {
                    qIGetCert.UpdateTestResult(TestResult.Invalid);
                    qIGetCert.UpdateTestDesc("Get certificate sequence was not found");
                }
                // Every non-throwing path reaches this call, so exactly one sub-result is added;
                // if an earlier line throws, nothing is added.
                qITest.AddTest(qIGetCert);

            }
            catch (Exception ex)
            {
                // The exception is only logged, and the overall result keeps whatever value it
                // already held.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return Status;
        }
        #endregion
        #region ReportGenerator
        /// <summary>
        /// Builds a status message with an empty element list and 1 as its second argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statMsgList = new List<StatusMessageElement>();
            StatusMessage statusMsg = new StatusMessage(statMsgList, 1);
            return statusMsg;
        }

        #endregion
    }
}
