/*
 * Runs an authentication test that sends GET_DIGESTS with a slot mask of zero and expects a
 * DIGESTS reply of exactly two bytes. ExecuteTestcase checks applicability from the ESDF flag or a
 * prompt and, for a selected test, stores one capture in qIvalidationhelpers between Start_Service
 * and Stop_Service. ValidateTest passes that capture to ValidateSubTest, which takes the first
 * GET_DIGESTS from the stream's authentication list, finds its reply and reports a single
 * sub-result.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class TEST_PTX_APX_DIG_SRM_004_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            bool AuthenticationSt = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.getDeviceAuthenticationEnabled);
            DialogResult result = DialogResult.None;
            // The prompt is shown only when the configuration flag does not already enable
            // authentication.
            if (!AuthenticationSt)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (result == DialogResult.Yes)
                    AuthenticationSt = true;
            }
            if (AuthenticationSt == true)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // Without selection no capture is stored, and ValidateTest reports insufficient
                // data.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.NOTLOADED_COIL;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_DIGEST_RESPONSE_AND_COMMUNICATION_HOST_INITIATED, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // Sends a slot mask of 0, so no slot bits are set in the request.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0);
                    ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.TxNotFound);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust, coilType);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.comp3_4_2_1, coilType));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.R_NOT_APPL);
            }

            return bRetVal;
        }
        public override bool ValidateTest()
        {

            bool bRetVal = false;
            // Unlike the sibling tests, there is no waiving of an R_NOT_EXEC result here: any
            // capture goes straight to ValidateSubTest, and an exception from it is not caught at
            // this level.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An R_NOT_APPL result from execution is kept; otherwise a missing capture is
                // insufficient data.
                if (testCase.TestResultObject.TestResult != TestResult.R_NOT_APPL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Always adds exactly one sub-result to qITest unless an exception occurs first, giving a
        /// pass, a fail or insufficient data depending on the request, the reply and the reply
        /// size.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            QITestResult GetDigest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DIGESTS response", 1);
            try
            {
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // List.Find returns the first GET_DIGESTS in the list, or null when there is none.
                AuthMsg getDigestMsg = authMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.qiDigestRequest);
                if (getDigestMsg != null)
                {
                    // GetAuthMsgResponse pairs the request with its reply; a null here is reported
                    // as missing DIGESTS below.
                    AuthMsg digestResponseMsg = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, getDigestMsg);
                    if (digestResponseMsg != null)
                    {
                        // Counts the whole reply payload: exactly 2 passes, and any other length,
                        // shorter or longer, fails.
                        if (digestResponseMsg.Payload.Count == 2)
                        {
                            GetDigest.UpdateTestResult(TestResult.R_PASSED);
                            GetDigest.UpdateTestDesc("DIGESTS authentication response consists of two bytes only");
                        }
                        else
                        {
                            GetDigest.UpdateTestResult(TestResult.R_FAILED);
                            GetDigest.UpdateTestDesc("DIGESTS authentication response does not consists of two bytes");

                        }
                        ModuleHelperTPR.Map_TestResult_Timing(GetDigest, digestResponseMsg.QiMsgs.First().dStartTime, digestResponseMsg.QiMsgs.Last().dStopTime);
                        qITest.AddTest(GetDigest);
                    }
                    else
                    {
                        // With no reply, the timing is taken from the request's messages instead.
                        GetDigest.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                        GetDigest.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        ModuleHelperTPR.Map_TestResult_Timing(GetDigest, getDigestMsg.QiMsgs.First().dStartTime, getDigestMsg.QiMsgs.Last().dStopTime);
                        qITest.AddTest(GetDigest);
                    }
                }
                else
                {
                    GetDigest.UpdateTestResult(TestResult.R_INSUFFICIENT_DATA);
                    GetDigest.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(GetDigest);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level under the test case's enum name; a
                // sub-result added before the exception stays in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Returns a status message with no elements, so no connection texts are declared for
            // this test.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
