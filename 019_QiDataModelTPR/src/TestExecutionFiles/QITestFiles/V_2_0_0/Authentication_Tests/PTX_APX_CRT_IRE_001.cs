/*
 * Checks how a power transmitter handles a certificate read that is split across two
 * GET_CERTIFICATE requests. ExecuteTestcase uses the same ESDF-or-dialog support check as the
 * other authentication cases. Before placement it also sets the tester's Authentication_Header
 * field to 2, using start index 4 in MPP mode or 8 on coil 6. ValidateSubTest then walks the
 * authentication message list step by step: the first request with header 2, its response, a later
 * second request, that request's response, and whether this response is an ERROR. It adds up to
 * three sub-tests. A missing link at any step records one Aborted sub-test and ends the walk.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Linq;
using System;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// PTX_APX_CRT_IRE_001 Testcase execution
    /// </summary>
    public class PTX_APX_CRT_IRE_001 : TCExecutionAbstract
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
                        ObjComm.startTestCase_MPP(4, coiltype, MPP_TestCase_Phase.Mix_TC_Phase_7_8
                                                    , true, true);
                        // Perform GPP operations
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_Header, 2);
                        ObjComm.Pol_UserInteractions(TestAction.RemovePTU, CoilType.Coil1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.PlaceInTestPos, coiltype, true, true);
                        //2. Wait for GPP to finish
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Ext_Power, coiltype));

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil6, false, true);
                        // In the coil-6 flow the header field is set before StartTestCase_V_1_3,
                        // and this flow uses the configuration call without the V2_0 suffix.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_Header, 2);
                        ObjComm.StartTestCase_V_1_3(8, CoilType.Coil6, SectionID.S5_PTMC_Null_Coil, false, true);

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
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL survives ValidateTest, which turns a result into Aborted only when no
                // messages were captured and the result is not already FAIL.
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
            int nDataLengthForFirstCertificate = -1;
            // Four sub-tests are prepared, and which of them reach qITest depends on how far the
            // message walk gets.
            QITestResult _test01 = new QITestResult("Verify Response of GET_CERTIFICATE 1", 1);
            QITestResult _test02 = new QITestResult("Verify offset of GET_CERTIFICATE 2", 2);
            QITestResult _test03 = new QITestResult("Verify Length of GET_CERTIFICATE 2", 3);
            QITestResult _test04 = new QITestResult("Verify ERROR CODE", 4);
            // Any exception in the walk is written to the debug logger with the test case name,
            // and sub-tests not yet passed to AddTest are then missing from qITest.
            try
            {

                // Messages come from the stream service's authentication list rather than from the
                // qIvalidationhelper argument.
                List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                /*Get Qi Messages and validate the same */
                //QITestResult 1 - Find the response of GET CERTIFICATE 1
                AuthMsg GetCertificate1 = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE 
                                                            && x.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Header).DecodedVal == 2);
                // GetCertificate1 is the first GET_CERTIFICATE in list order whose decoded
                // Authentication_Header is 2; without it, _test01 is Aborted because the tester
                // did not send the request.
                if (GetCertificate1 != null)
                {
                    // GetAuthMsgResponse pairs the request with its response within the same list;
                    // a null result means the transmitter did not answer, and _test01 is Aborted.
                    AuthMsg getCertificate1Resp = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, GetCertificate1);
                    if (getCertificate1Resp != null)
                    {
                        // The payload needs at least three bytes because bytes 1 and 2 are read
                        // next; a shorter response ends the walk with _test01 Aborted.
                        if (getCertificate1Resp.Payload.Count > 2)
                        {
                            // Bytes 1 and 2 form a big-endian 16-bit value: for example 0x01 and
                            // 0x2C give 0x012C, which is 300.
                            nDataLengthForFirstCertificate = (getCertificate1Resp.Payload[1] << 8) | getCertificate1Resp.Payload[2];
                            //QITestResult 2 - Find the GET CERTIFICATE 2
                            AuthMsg getCertificate2 = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE 
                                                                        && x.dStartTime > GetCertificate1.dStartTime);

                            // The second request is the first GET_CERTIFICATE in the list that
                            // starts after the first request; if it is absent, _test02 is Aborted
                            // and nothing else is checked.
                            if (getCertificate2 != null)//GET CERTIFICATE 2
                            {
                                //QITestResult 3 - Find the response of GET CERTIFICATE 2
                                AuthMsg getCertificate2Resp = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, getCertificate2);
                                // _test02 is checked and added only when the second request has a
                                // response.
                                if (getCertificate2Resp != null)
                                {
                                    // The Data_Key_18 element of the first response gives the
                                    // length that the second request's offset is compared with.
                                    QIMsgElement DataLengthForCertificate1 = getCertificate1Resp.msgElements.GetMsgElement(MsgDecodedEnum.Data_Key_18);
                                    // The high byte of the offset is the top three bits of payload
                                    // byte 1, and byte 2 is the low byte: with byte 1 = 0x20 and
                                    // byte 2 = 0x10, (0x20 >> 5) << 8 | 0x10 = 0x110, which is
                                    // 272.
                                    int RequestedData_LSB_for_Certificate2 = (getCertificate2.Payload[1] >> 5) << 8 | getCertificate2.Payload[2];
                                    if (RequestedData_LSB_for_Certificate2 == DataLengthForCertificate1.DecodedVal)
                                    {
                                        _test02.TestResult = TestResult.PASS;
                                        _test02.UpdateTestDesc("Offset of GET CERTIFICATE 2 set to Certificate 1 length");
                                    }
                                    else
                                    {
                                        // A mismatch is recorded as Aborted, not FAIL.
                                        _test02.TestResult = TestResult.Aborted;
                                        _test02.UpdateTestDesc("Offset of GET CERTIFICATE 2 not set to Certificate 1 length");

                                    }
                                    ModuleHelperTPR.Map_TestResult_Timing(_test02, getCertificate2.QiMsgs.First().dStartTime, getCertificate2.QiMsgs.Last().dStopTime);
                                    qITest.AddTest(_test02);
                                }
                                //Mapping AuthProtocol_Version for GetCertificate 2 and MaxFragmentLength 
                                QIMsgElement AuthProtocol_Version = getCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Header);
                                QIMsgElement MaxFragmentLength = getCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.MaxFragmentLen);
                                // _test03 passes only when the second request has a MaxFragmentLen
                                // element with ParamValue 1 and its Authentication_Header element
                                // also has ParamValue 1; a missing header element makes the
                                // null-conditional comparison false.
                                if (MaxFragmentLength != null && MaxFragmentLength.ParamValue == 1 && 
                                    AuthProtocol_Version?.ParamValue == 1)
                                {
                                    _test03.TestResult = TestResult.PASS;
                                    _test03.UpdateTestDesc("Length of GET CERTIFICATE 2 set to 1");
                                }
                                else
                                {
                                    _test03.TestResult = TestResult.Aborted;
                                    _test03.UpdateTestDesc("Length of GET CERTIFICATE 2 not set to 1");
                                }
                                // _test03 is timed and added whenever a second request exists,
                                // even if that request got no response.
                                ModuleHelperTPR.Map_TestResult_Timing(_test03, getCertificate2.QiMsgs.First().dStartTime, getCertificate2.QiMsgs.Last().dStopTime);

                                qITest.AddTest(_test03);

                                // The response to the second request is looked up again, and
                                // _test04's checks run only when this response exists and is of
                                // type ERROR.
                                AuthMsg GetErrorforGetCert2 = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, getCertificate2);
                                if (GetErrorforGetCert2 != null && GetErrorforGetCert2.AuthMsgType == AuthenticationMsgType.ERROR)
                                {
                                    _test04.UpdateTestResult(TestResult.PASS);
                                    // Three checks follow in order, on payload byte 0, the decoded
                                    // Error_Code and the decoded Error_Data, and each one sets
                                    // _test04's result and description.
                                    if (GetErrorforGetCert2.Payload[0] == 0x17)
                                    {
                                        _test04.TestResult = TestResult.PASS;
                                        _test04.UpdateTestDesc("Authentication Message header set to 0x17");
                                    }
                                    else
                                    {
                                        _test04.TestResult = TestResult.FAIL;
                                        _test04.UpdateTestDesc("Authentication Message header not set to 0x17");
                                    }

                                    if (GetErrorforGetCert2.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 1)
                                    {
                                        _test04.TestResult = TestResult.PASS;
                                        _test04.UpdateTestDesc("Error code set to 0x01");
                                    }
                                    else
                                    {
                                        _test04.TestResult = TestResult.FAIL;
                                        _test04.UpdateTestDesc("Error code not set to 0x01");
                                    }

                                    if (GetErrorforGetCert2.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0)
                                    {
                                        _test04.TestResult = TestResult.PASS;
                                        _test04.UpdateTestDesc("Error data set to 0x00");
                                    }
                                    else
                                    {
                                        _test04.TestResult = TestResult.FAIL;
                                        _test04.UpdateTestDesc("Error data not set to 0x00");
                                    }
                                }
                                else
                                {
                                    // A missing response, or a response of another type, fails
                                    // _test04.
                                    _test04.UpdateTestResult(TestResult.FAIL);
                                    _test04.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE 2");
                                }
                                // Timing is mapped only when a response was found, but the
                                // sub-test is added either way.
                                if (GetErrorforGetCert2 != null)
                                    ModuleHelperTPR.Map_TestResult_Timing(_test04, GetErrorforGetCert2.QiMsgs.First().dStartTime, GetErrorforGetCert2.QiMsgs.Last().dStopTime);
                                qITest.AddTest(_test04);
                            }
                            else
                            {
                                _test02.UpdateTestResult(TestResult.Aborted);
                                _test02.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 2");
                                qITest.AddTest(_test02);
                            }
                        }
                        else
                        {
                            // A first response of two bytes or fewer cannot supply a length, so
                            // _test01 is Aborted and is the only sub-test added.
                            _test01.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1 with only 2 bytes");
                            _test01.UpdateTestResult(TestResult.Aborted);
                            qITest.AddTest(_test01);
                        }
                    }
                    else
                    {
                        _test01.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1");
                        _test01.UpdateTestResult(TestResult.Aborted);
                        qITest.AddTest(_test01);
                    }
                }
                else
                {
                    _test01.UpdateTestResult(TestResult.Aborted);
                    _test01.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 1");
                    qITest.AddTest(_test01);
                }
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
