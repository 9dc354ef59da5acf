/*
 * Checks that the PTx answers a GET_CERTIFICATE request with an ERROR message. ExecuteTestcase
 * gates on the ESDF authentication flag or an operator Yes. With the tester inactive, it sets the
 * GET_CERTIFICATE length LSB to 64 and offset MSB to 3, then reactivates and captures messages
 * into a validation helper. ValidateTest runs ValidateSubTest on the first helper, which records a
 * single sub-result. That sub-result is PASS only when the first GET_CERTIFICATE is followed by an
 * ERROR whose status decodes to 0x01 and whose response data decodes to 0x00.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_IRE_002_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Both pre-checks are empty, and PreValidationCheck returns true, so validation always
        /// proceeds.
        /// </summary>
        public override void PreExecutionCheck() 
        {
        }
        public override bool PreValidationCheck() 
        { 
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Same gate as the other authentication cases: the ESDF flag, or a Yes from the
            // operator when it is false.
            bool dynNotify = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupported);

            DialogResult setting = DialogResult.None;
            if (!dynNotify)
            {
                setting = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?");
                if (setting == DialogResult.Yes)
                    dynNotify = true;
            }
            if (dynNotify)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());

                // Unselected cases capture nothing, which ValidateTest later reports as halted.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.InRange;
                    ObjComm.startTestCase_MPP(5, coilType, MPP_TestCase_Phase.Authentication);
                    // The two field writes sit between the inactive and active calls, so they are
                    // in place before the exchange that is captured.
                    ObjComm.Pol_UserInteractions(TestAction.InActive);

                    // Length LSB 64 with offset MSB 3 is the request whose reply ValidateSubTest
                    // checks for an ERROR.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_GetCertificateCommandLengthLSB, 64);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_GetCertificateCommandOffsetMSB, 3);
                    ObjComm.Pol_UserInteractions(TestAction.Active, coilType);
                    // The captured messages become the only helper; an empty list later means
                    // nothing was captured.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APR, coilType));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL survives ValidateTest, which only overwrites a non-FAIL result with
                // halted.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked. The verdict lives in the result object, whose
                // current result is then re-applied.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestHalted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return retVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            // The single sub-result is added once after the branches, so each path that completes
            // without an exception records exactly one outcome.
            var Prod_Unit_Cert_Part_PRX_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of GET_CERTIFICATE", 1);

            try
            {
                List<AuthMsg> listofmsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // The first GET_CERTIFICATE in list order is the request under test.
                var GetCertificate = listofmsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.Get_Certificate_command);
                if (GetCertificate != null)
                {
                    // Timing is mapped to the command here, and mapped again to the error message
                    // and to the response as they are found.
                    ModuleHelperTPR.Map_TestResult_Timing(Prod_Unit_Cert_Part_PRX_Check, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);

                    // Any ERROR starting after the command lets the check continue, but the
                    // response lookup below must also return an ERROR.
                    var Auth_Error_Msg = listofmsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.ERROR && x.dStartTime > GetCertificate.dStartTime);
                    if (Auth_Error_Msg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(Prod_Unit_Cert_Part_PRX_Check, Auth_Error_Msg.QiMsgs.First().dStartTime, Auth_Error_Msg.QiMsgs.Last().dStopTime);

                        var errorMessage = ObjComm.objhelper.GetAuthMsgResponse(listofmsgs, GetCertificate);
                        if (errorMessage != null && errorMessage.AuthMsgType == AuthenticationMsgType.ERROR)
                        {

                            // Both decoded values must match, status 0x01 and response data 0x00;
                            // either mismatch fails.
                            if (errorMessage.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Error_Response_Msg_Status).DecodedVal == 0x01
                               && errorMessage.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Error_Response_Response_Data).DecodedVal == 0x00)
                            {
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.FAIL);
                            }
                            ModuleHelperTPR.Map_TestResult_Timing(Prod_Unit_Cert_Part_PRX_Check, errorMessage.QiMsgs.First().dStartTime, errorMessage.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A missing command halts instead of failing, since there is no request to
                    // judge.
                    Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                    Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("Get certificate sequence was not found");
                }
                qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the sub-result is not added when one is thrown
                // before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execution, this.testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Returns a StatusMessage with no elements and 1, where ExecuteTestcase passes one built
        /// with 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststmsg = new List<StatusMessageElement>();

            return new StatusMessage(liststmsg, 1);
        }
    }
}
