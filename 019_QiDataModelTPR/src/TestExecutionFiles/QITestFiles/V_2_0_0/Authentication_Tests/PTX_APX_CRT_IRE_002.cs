/*
 * Checks that a power transmitter answers a GET_CERTIFICATE request with an ERROR that carries
 * error code 1 and error data 0. ExecuteTestcase runs the shared ESDF-or-dialog support check. It
 * then sets the tester's request fields before placing the receiver: Authentication_Header 0x40
 * and Slot_Number 3, plus Certificate_Data_Length 0 in the coil-6 flow. The Authentication service
 * runs around the whole flow. ValidateSubTest finds the first GET_CERTIFICATE in the stream
 * service's authentication list and requires both a later ERROR and an ERROR as the matched
 * response. It adds its single sub-test at the end unless an exception occurs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// PTx_APx_CRT_IRE_002 Testcase execution
    /// </summary>
    public class PTX_APX_CRT_IRE_002 : TCExecutionAbstract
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
            bool bResult = false;

            /*-> Step-1 => Get configuration from ESDF */
            bool bAuthSupport = AppController.projectConfiguration
                               .EsdfConfigurationModel
                               .TryExtractEsdfValue<bool>(ESDFElement.BSUT_AuthenticationSupport);
            // If ESDF value did not configured properly then show Ask user dialog
            DialogResult dr = DialogResult.None;
            // Only a Yes answer turns support on; otherwise the case is marked FAIL below as not
            // applicable.
            if (!bAuthSupport)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dr == DialogResult.Yes)
                    bAuthSupport = true;
            }
            /*<-Step-1*/

            if (bAuthSupport)
            {
                // The Authentication service is started here and stopped after the flow, whether
                // or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)ServiceModules.Authentication);
                if (testCase.TestResultObject.m_IsSelected)
                {/* EXECUTE TEST CASE IF SELECTED*/
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        /*MPP Operation*/
                        CoilType coiltype = CoilType.Coil24;
                        ObjComm.startTestCase_MPP(5, coiltype, MPP_TestCase_Phase.Mix_TC_Phase_7_8
                                                    , true, true);
                        // Perform GPP operations
                        ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil1, true, true);
                        // In MPP mode the fields are set with the V2_0 call between removing and
                        // placing the receiver, so they are already set when the receiver is
                        // placed.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_Header, 0x40);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Slot_Number, 3);

                        ObjComm.Pol_UserInteractions(TestAction.PlaceInTestPos, coiltype, true, true);


                        //2. Wait for GPP to finish
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ext_Power, coiltype));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil6, false, true);
                        // In the coil-6 flow all three fields are set before StartTestCase_V_1_3
                        // is called with index 12.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_Header, 0x40);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Slot_Number, 3);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Certificate_Data_Length, 0);
                        ObjComm.StartTestCase_V_1_3(12, CoilType.Coil6, SectionID.S5_PTMC_Null_Coil, false, true);

                        ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil1, true, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.PlaceInTestPos, CoilType.Coil6, true, true);

                        // Waits up to the ten-minute timing parameter with the empty status
                        // message from AddStatusMsgs, then stores the collected messages for
                        // ValidateTest.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Collecting Qi Messages Msgs to eveluate the tescase result
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ext_Power, CoilType.Coil6));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            }
            else
            {
                // ValidateTest keeps this FAIL, because it switches to Aborted only when nothing
                // was captured and the result is not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first stored helper is validated; with none, the case becomes Aborted
            // unless it is already FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            // A single sub-test, numbered 1, carries the whole verdict of this case.
            QITestResult _test01 = new QITestResult("Verify Response of GET_CERTIFICATE", 1);

            // Any exception, for example from First() on an empty QiMsgs list, is written to the
            // debug logger, and _test01 is then not added to qITest.
            try
            {

                // Messages come from the stream service's authentication list rather than from the
                // qIvalidationhelper argument.
                List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                /*Get Qi Messages and validate the same */
                //QITestResult 1 - Find the response of GET CERTIFICATE
                AuthMsg GetCertificate = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                // GetCertificate is the first GET_CERTIFICATE in list order; without it the tester
                // never sent the request, and the result is Aborted rather than FAIL.
                if (GetCertificate != null)
                {
                    // _test01's timing is mapped first to the request, then to the later ERROR,
                    // then to the matched response, as far as each of them is found.
                    ModuleHelperTPR.Map_TestResult_Timing(_test01, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);

                    AuthMsg ErrorRespforGetCert = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.ERROR 
                                                                        && x.dStartTime > GetCertificate.dStartTime);

                    // ErrorRespforGetCert is the first ERROR that starts after the request; if
                    // there is none, the case fails without looking for a matched response.
                    if (ErrorRespforGetCert != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(_test01, ErrorRespforGetCert.QiMsgs.First().dStartTime, ErrorRespforGetCert.QiMsgs.Last().dStopTime);

                        // Beyond a later ERROR existing, the response that GetAuthMsgResponse
                        // pairs with the request must itself be an ERROR.
                        AuthMsg ErrorResp = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, GetCertificate);
                        if (ErrorResp != null && ErrorResp.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            // Both decoded values must match, Error_Code 1 and Error_Data 0; any
                            // other pair fails.
                            if (ErrorResp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 1 &&
                        ErrorResp.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0)
                            {
                                _test01.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                _test01.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                _test01.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                _test01.UpdateTestResult(TestResult.FAIL);
                            }
                            ModuleHelperTPR.Map_TestResult_Timing(_test01, ErrorResp.QiMsgs.First().dStartTime, ErrorResp.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            // A matched response of another type, or no matched response, fails
                            // the case.
                            _test01.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            _test01.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        _test01.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        _test01.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    _test01.UpdateTestResult(TestResult.Aborted);
                    _test01.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                }
                // _test01 is added on every path that reaches here, whether it passed, failed or
                // was Aborted.
                qITest.AddTest(_test01);
            }
            catch (System.Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString()); }
            return bResult;
        }


        /// <summary>
        /// Builds a status message with an empty element list for the coil-6 wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgStsElement = new List<StatusMessageElement>();
            return new StatusMessage(msgStsElement);
        }
    }
}
