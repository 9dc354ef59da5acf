/*
 * Runs an authentication test in which a CHALLENGE with request code 0x02 must be answered by the
 * PTx with an ERROR message carrying specific header, code and data values. ExecuteTestcase
 * confirms authentication support from the ESDF configuration or by asking the operator. It then
 * starts a service and drives the PTx through one of two tester paths. The captured messages are
 * stored in qIvalidationhelpers. ValidateTest needs that list to be non-empty, so it must run
 * after ExecuteTestcase. ValidateSubTest reads the decoded authentication messages from
 * ObjComm.m_StrmSrv.AuthMsgList and adds the CHALLENGE and ErrCode sub-results to the test result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Security.Principal;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// Class define the execution process and validation process of the test case.
    /// </summary>
    public class PTX_APX_CRT_UPE_003 : TCExecutionAbstract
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
            bool result = false;
            // If the ESDF lookup reports no support, the operator is still asked, so a Yes answer
            // overrides the configuration.
            bool IsAuthenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Dut_SupportsAuthentication);
            DialogResult isAuthSupported = DialogResult.None;
            if (!IsAuthenticationSupported)
            {
                isAuthSupported = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (isAuthSupported == DialogResult.Yes)
                    IsAuthenticationSupported = true;
            }
            if (IsAuthenticationSupported)
            {
                // Start_Service and Stop_Service use the same test ID, and Stop_Service runs even
                // when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // When the test case is not selected, nothing is added to qIvalidationhelpers
                // here.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.TesterMultiProtocol)
                    {
                        CoilType coiltype = CoilType.PhoneCoilPRUT;
                        // On the multi-protocol path the run uses the PRUT coil, but power-on is
                        // still issued on IBSA. The wait passes an empty StatusMessage built with
                        // 0, where the other path uses AddStatusMsgs.
                        ObjComm.startTestCase_MPP(TestCaseEnum.PTX_APX_CRT_UPE_003, coiltype, MPP_TestCase_Phase.PTx_Present_Run, reinitializesensor: true,GetFullMessages:true,timeout: 2);
                        ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PhoneCoilIBSA, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.LPMode, coiltype, true, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoreMandatory, coiltype));
                    }
                    else
                    {
                        // On this path IBSB is selected before the V1.3 start in the
                        // PTXAuthChanllge section, and power-on goes through IBSA. A 500 pause
                        // separates power-on from switching IBSB into LPMode.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PhoneCoilIBSB);
                        ObjComm.StartTestCase_V_1_3(testCase.TestCaseEnum, CoilType.PhoneCoilIBSB, SectionID.PTXAuthChanllge
                            , true, isResetAppObjValues: true,timeout: 3);
                        ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.PhoneCoilIBSA, true, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.LPMode, CoilType.PhoneCoilIBSB, true, true);
                        // The upper bound of this wait is the ten-minute delay parameter rather
                        // than the fixed 300 used on the multi-protocol path.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoreMandatory, CoilType.PhoneCoilIBSB));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // An unsupported PTx is marked FAIL. ValidateTest keeps that FAIL because it only
                // sets SystemError when the result is not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // result is never assigned, so false is returned on every path; the outcome is carried
            // in testCase.TestResultObject.
            return result;
        }

        /// <summary>
        /// Validation of the test case
        /// </summary>
        /// <returns> Validation Result</returns>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. ValidateSubTest returns false on
                // all of its paths.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The current aggregate result is submitted again through UpdateTestResult after
                // the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SystemError);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            // The second constructor argument numbers the sub-results, 1 for CHALLENGE and 2 for
            // ErrCode.
            QITestResult CHALLENGE = new QITestResult("Verify Response of CHALLENGE", 1);
            QITestResult ErrCode = new QITestResult("Verify ERROR CODE", 2);
            try
            {
                var AuthCapability = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first CHALLENGE whose AuthRequestCode decodes to 0x02, so any
                // other CHALLENGE message is ignored.
                AuthMsg Challenge = AuthCapability.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE && x.msgElements.GetMsgElement(MsgDecodedEnum.AuthRequestCode).DecodedVal == 0x02);
                if (Challenge != null)
                {
                    // The timing span runs from the start of the first raw message to the stop of
                    // the last one in the CHALLENGE.
                    ModuleHelperTPR.Map_TestResult_Timing(CHALLENGE, Challenge.QiMsgs.First().dStartTime, Challenge.QiMsgs.Last().dStopTime);
                    // GetAuthMsgResponse pairs the CHALLENGE with its reply. A null reply, like a
                    // reply of any other type, yields FAIL.
                    AuthMsg AuthResponse = ObjComm.objhelper.GetAuthMsgResponse(AuthCapability, Challenge);
                    if (AuthResponse != null)
                    {
                        if (AuthResponse.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            CHALLENGE.UpdateTestResult(TestResult.PASS);
                            CHALLENGE.UpdateTestDesc("PTx initiated Error response for CHALLENGE");
                            qITest.AddTest(CHALLENGE);
                            // ErrCode starts as PASS, and each of the three checks below can only
                            // lower it to FAIL by assigning TestResult directly. For example,
                            // header 0x17 and error code 0x02 with error data 0x03 ends as FAIL.
                            ErrCode.UpdateTestResult(TestResult.PASS);
                            // The first payload byte of the ERROR message is compared with 0x17.
                            if (AuthResponse.Payload[0] == 0x17)
                            {
                                ErrCode.TestResult = TestResult.PASS;
                                ErrCode.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                ErrCode.TestResult = TestResult.FAIL;
                                ErrCode.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            if ((AuthResponse.msgElements.GetMsgElement(MsgDecodedEnum.Auth_ErrorCode).DecodedVal == 0x02))
                            {
                                ErrCode.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                ErrCode.TestResult = TestResult.FAIL;
                                ErrCode.UpdateTestDesc("Error code not set to 0x02");
                            }
                            if ((AuthResponse.msgElements.GetMsgElement(MsgDecodedEnum.Auth_ErrorData).DecodedVal == 0x01))
                            {
                                ErrCode.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                ErrCode.TestResult = TestResult.FAIL;
                                ErrCode.UpdateTestDesc("Error data not set to 0x01");
                            }
                            ModuleHelperTPR.Map_TestResult_Timing(ErrCode, AuthResponse.QiMsgs.First().dStartTime, AuthResponse.QiMsgs.Last().dStopTime);
                            qITest.AddTest(ErrCode);
                        }
                        else
                        {
                            CHALLENGE.UpdateTestResult(TestResult.FAIL);
                            CHALLENGE.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                            qITest.AddTest(CHALLENGE);
                        }
                    }
                    else
                    {
                        CHALLENGE.UpdateTestResult(TestResult.FAIL);
                        CHALLENGE.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                        qITest.AddTest(CHALLENGE);
                    }
                }
                else
                {
                    // A missing CHALLENGE is reported as SystemError rather than FAIL, since the
                    // stimulus itself was not observed.
                    CHALLENGE.UpdateTestResult(TestResult.SystemError);
                    CHALLENGE.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(CHALLENGE);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at Info level. Sub-results already added to qITest
                // remain, and no failure result is set here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Builds a StatusMessage with an empty element list and 1. Only the non-multi-protocol
        /// wait uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();
            StatusMessage strElement = new StatusMessage(lstMsgs, 1);
            return strElement;

        }

    }
}
