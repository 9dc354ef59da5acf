/*
 * Drives one MPP authentication compliance case that checks whether the PTx replies to a
 * GET_CERTIFICATE request for slot 0x02 with an ERROR. That ERROR's first payload byte must be
 * 0x17, its code 0x02 and its data 0x01. ExecuteTestcase confirms authentication support from the
 * ESDF setting or an operator prompt, runs the MPP sequence with extra start arguments and coil
 * moves, and stores one QIvalidationhelper. ValidateTest needs that helper and calls
 * ValidateSubTest. ValidateSubTest searches ObjComm's authentication message list and adds one or
 * two sub-results: whether the reply was an ERROR, then its field checks.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_UPE_002_MPP : TCExecutionAbstract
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
            // Status is never changed, so this returns false on every path; the outcome is kept on
            // testCase.TestResultObject.
            bool Status = false;
            // A false ESDF flag prompts the operator, and a Yes sets only this local value, not
            // the configuration.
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
                // Start_Service and Stop_Service bracket the block whether or not the test is
                // selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType ct = CoilType.MPP;
                    // Runs MPP sequence 6 from the ping phase with the further arguments true,
                    // true, null and 1. No authentication field or caching call is made before the
                    // receiver moves onto TX1.
                    ObjComm.startTestCase_MPP(6, ct, MPP_TestCase_Phase.PING_PHASE, true, true, null, 1);
                    //Removing the Response from PTx.                   
                    ObjComm.Pol_UserInteractions(TestAction.Move, CoilType.TX1);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, ct);
                    // Waits using the arguments 30 and 300 against the current firmware message
                    // update count, with an empty status message.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_WPC, ct));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // ValidateTest keeps this FAIL, because it only turns an empty capture without a
                // FAIL into Invalid.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return Status;
        }
        #endregion ExecuteTestcase

        #region ValidateTest
        public override bool ValidateTest()
        {
            bool Status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The helper is passed, but ValidateSubTest works from ObjComm's authentication
                // message list and adds its sub-results to the main result.
                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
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
            // Both sub-results are named by appending the check text to the spec test ID with no
            // separator; qIError is added only when the reply is an ERROR.
            QITestResult qIGetCert = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of GET_CERTIFICATE", 1);
            QITestResult qIError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify ERROR CODE", 2);

            try
            {
                List<AuthMsg> lstAuth = ObjComm.m_StrmSrv.AuthMsgList;
                // Only a GET_CERTIFICATE whose decoded Slot_Number is 0x02 qualifies; Find returns
                // the first such request in list order, or null.
                AuthMsg GetCertificate = lstAuth.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE && x.msgElements.GetMsgElement(MsgDecodedEnum.Slot_Number).DecodedVal == 0x02);
                if (GetCertificate != null)
                {
                    #region Timeing
                    // First() and Last() throw on an empty QiMsgs list, which ends in the catch
                    // below with no sub-result added.
                    ModuleHelperTPR.Map_TestResult_Timing(qIGetCert, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    #endregion
                    // GetAuthMsgResponse pairs the request with its reply from the same list; null
                    // means no reply was paired.
                    AuthMsg errMsg = ObjComm.objhelper.GetAuthMsgResponse(lstAuth, GetCertificate);    //Get Certificate Response   

                    if (errMsg != null)
                    {

                        if (errMsg.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            qIGetCert.UpdateTestResult(TestResult.PASS);
                            qIGetCert.UpdateTestDesc("PTx initiated Error response for GET_CERTIFICATE");
                            // qIGetCert is added as PASS before the fields are checked, so it
                            // stays PASS even when qIError fails.
                            qITest.AddTest(qIGetCert);
                            // The header, code and data checks run in that order and each adds
                            // its line to the description. Only the header check sets a Pass, so
                            // any failing check decides the final qIError result.
                            qIError.UpdateTestResult(TestResult.PASS);
                            // Example: a first byte of 0x16 with code 0x02 and data 0x01 sets FAIL
                            // here, and the two later checks add "set" lines without changing that
                            // result.
                            if (errMsg.Payload[0] == 0x17)
                            {
                                qIError.TestResult = TestResult.PASS;
                                qIError.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                qIError.TestResult = TestResult.FAIL;
                                qIError.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }

                            if (errMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 0x02)
                            {
                                qIError.UpdateTestDesc("Error code set to 0x02");

                            }
                            else
                            {
                                qIError.TestResult = TestResult.FAIL;
                                qIError.UpdateTestDesc("Error code not set to 0x02");
                            }
                            if (errMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0x01)
                            {
                                qIError.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                qIError.TestResult = TestResult.FAIL;
                                qIError.UpdateTestDesc("Error data not set to 0x01");
                            }

                            #region Timeing
                            // qIError timing spans from the start of the reply's first message to
                            // the stop of its last message.
                            ModuleHelperTPR.Map_TestResult_Timing(qIError, errMsg.QiMsgs.First().dStartTime, errMsg.QiMsgs.Last().dStopTime);
                            #endregion
                            qITest.AddTest(qIError);
                        }
                        else
                        {
                            qIGetCert.UpdateTestResult(TestResult.FAIL);
                            qIGetCert.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                            qITest.AddTest(qIGetCert);
                        }
                    }
                    else
                    {
                        // A missing reply gets the same FAIL text as a reply of another type.
                        qIGetCert.UpdateTestResult(TestResult.FAIL);
                        qIGetCert.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE");
                        qITest.AddTest(qIGetCert);

                    }
                }
                else
                {
                    // When no slot 0x02 request was captured, the result is Invalid and qIError is
                    // not added.
                    qIGetCert.UpdateTestResult(TestResult.Invalid);                    
                    qIGetCert.UpdateTestDesc("Get certificate sequence was not found");
                    qITest.AddTest(qIGetCert);
                }
            }
            catch (Exception ex)
            {
                // If the exception comes after qIGetCert was added, that sub-result stays in
                // qITest without qIError; the exception is only logged.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return Status;
        }
        #endregion
        #region ReportGenerator
        /// <summary>
        /// Returns a status message with an empty element list and 1 as its second argument.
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
