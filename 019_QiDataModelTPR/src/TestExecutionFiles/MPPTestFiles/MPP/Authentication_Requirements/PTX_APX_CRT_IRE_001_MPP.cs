/*
 * Runs and judges one authentication certificate test on the MPP tester. ExecuteTestcase checks
 * the authentication-supported flag from the ESDF configuration, asking the operator when it is
 * false. It then sets the tester's GET_CERTIFICATE length LSB field to 2, runs the exchange and
 * stores the captured messages as a validation helper. Once a helper exists, ValidateTest runs
 * ValidateSubTest, which walks the stream service's authentication message list. It finds the
 * first GET_CERTIFICATE with decoded length LSB 2 and its response, then the next GET_CERTIFICATE,
 * and checks that command's offset, its length and the ERROR it draws. Each check becomes a
 * numbered sub-result on the test case's result object, and a missing step stops the chain with a
 * halted sub-result.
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
    public class PTX_APX_CRT_IRE_001_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// No pre-execution work is needed here, and PreValidationCheck below always returns true,
        /// so validation is never blocked by these checks.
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
            // Reads the authentication-supported flag from the ESDF configuration. When it is
            // false the operator is asked, and only a Yes answer lets the test run.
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
                // Start_Service and Stop_Service bracket the run with the test ID, and
                // Stop_Service is reached whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                // Only a selected case drives the tester. An unselected one leaves
                // qIvalidationhelpers empty, so ValidateTest later marks it halted.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.InRange;
                    ObjComm.startTestCase_MPP(4, coilType, MPP_TestCase_Phase.Authentication);
                    // Sets the tester's GET_CERTIFICATE length LSB field to 2 before the exchange.
                    // ValidateSubTest later looks for a command whose decoded length LSB is
                    // exactly 2.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_GetCertificateCommandLengthLSB, 2);
                    
                    // The inactive-then-active pair comes after the field is configured, so the
                    // exchange that follows runs with the value set above.
                    ObjComm.Pol_UserInteractions(TestAction.InActive);
                    ObjComm.Pol_UserInteractions(TestAction.Active, coilType);
                    // Waits for messages using the current update count and an empty status
                    // message built with 0. The updated messages then go into a helper tagged APR
                    // with the coil type, and ValidateTest only proceeds when this list is
                    // non-empty.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APR, coilType));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Unsupported authentication is recorded as FAIL here, and ValidateTest keeps that
                // FAIL instead of replacing it with a halted result.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first helper is validated. Sub-results are added to the test case's own
            // result object, and its current result is then passed back through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                // Reached when nothing was captured and the test was not already failed as
                // unsupported, so a missing capture shows as halted rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestHalted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return retVal;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            int Length = -1;
            // Four sub-results share the test ID prefix; only those reached along the path below
            // are added to qITest.
            var Prod_Unit_Cert_Part_PRX_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of GET_CERTIFICATE 1", 1);
            var get_Cert_2_Tx_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify offset of GET_CERTIFICATE 2", 2);
            var get_Cert_Len_Tx_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Length of GET_CERTIFICATE 2", 3);
            var Auth_Error_Msg_Status_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify ERROR CODE", 4);

            try
            {
                // Works on the stream service's authentication message list. Each Find returns the
                // first match in list order, or null when none matches.
                List<AuthMsg> listofmsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Picks the first GET_CERTIFICATE command whose decoded length LSB is 2, the value
                // configured in ExecuteTestcase.
                var GetCertificate1 = listofmsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.Get_Certificate_command && x.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_GetCertificateCommandLengthLSB).DecodedVal == 2d);
                if (GetCertificate1 != null)
                {
                    var GetCertificate1_Response = ObjComm.objhelper.GetAuthMsgResponse(listofmsgs, GetCertificate1);
                    if (GetCertificate1_Response != null)
                    {
                        // Guards the reads of payload bytes 1 and 2, so the response needs at
                        // least three bytes.
                        if (GetCertificate1_Response.Payload.Count > 2)
                        {
                            // Bytes 1 and 2 form a big-endian value: 0x01 and 0x2C give (0x01 <<
                            // 8) | 0x2C = 300.
                            Length = ((GetCertificate1_Response.Payload[1] << 8) | (GetCertificate1_Response.Payload[2]));
                            // The second command is the first GET_CERTIFICATE that starts after
                            // the first one, so this search depends on dStartTime, not on list
                            // position.
                            var GetCertificate2 = listofmsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.Get_Certificate_command && x.dStartTime > GetCertificate1.dStartTime);
                            if (GetCertificate2 != null)
                            {
                                var GetCertificate2_Response = ObjComm.objhelper.GetAuthMsgResponse(listofmsgs, GetCertificate2);
                                // Without a response only the offset check is skipped; the length
                                // and error checks below still run against GetCertificate2.
                                if (GetCertificate2_Response != null)
                                {
                                    var Certificate1_Length = GetCertificate1_Response.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_CertificateResponse_CertificateLength);
                                    // Takes bits 7 to 5 of payload byte 1 as the high part and
                                    // byte 2 as the low part. For example, byte 1 = 0x40 and byte
                                    // 2 = 0x10 give (2 << 8) | 0x10 = 0x210, which must equal the
                                    // decoded certificate length from the first response.
                                    var Offset_MSB_Ptx = ((GetCertificate2.Payload[1] >> 5) << 8) | GetCertificate2.Payload[2];
                                    if (Offset_MSB_Ptx == Certificate1_Length.DecodedVal)
                                    {
                                        get_Cert_2_Tx_Check.TestResult = TestResult.PASS;
                                        get_Cert_2_Tx_Check.UpdateTestDesc("Offset of GET CERTIFICATE 2 set to Certificate 1 length");
                                    }
                                    else
                                    {
                                        // A mismatch is reported as halted, not failed, as with
                                        // the length check below.
                                        get_Cert_2_Tx_Check.TestResult = TestResult.TestHalted;
                                        get_Cert_2_Tx_Check.UpdateTestDesc("Offset of GET CERTIFICATE 2 not set to Certificate 1 length");
                                    }
                                    // Timing runs from the start of the command's first QiMsgs
                                    // entry to the stop of its last. An empty QiMsgs throws and
                                    // ends validation in the catch.
                                    ModuleHelperTPR.Map_TestResult_Timing(get_Cert_2_Tx_Check, GetCertificate2.QiMsgs.First().dStartTime, GetCertificate2.QiMsgs.Last().dStopTime);
                                    qITest.AddTest(get_Cert_2_Tx_Check, true);
                                }
                                var Length_LSB_Ptx = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_GetCertificateCommandLengthLSB);
                                var Length_MSB_Ptx = GetCertificate2.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_GetCertificateCommandLengthMSB);
                                // Joins the MSB and LSB parameter values: MSB 0 and LSB 1 give (0
                                // << 8) | 1 = 1, the only length that passes.
                                int currSpan = (Length_MSB_Ptx.ParamValue << 8) | Length_LSB_Ptx.ParamValue;
                                if (currSpan == 1)
                                {
                                    get_Cert_Len_Tx_Check.TestResult = TestResult.PASS;
                                    get_Cert_Len_Tx_Check.UpdateTestDesc("Length of GET CERTIFICATE 2 set to 1");
                                }
                                else
                                {
                                    get_Cert_Len_Tx_Check.TestResult = TestResult.TestHalted;
                                    get_Cert_Len_Tx_Check.UpdateTestDesc("Length of GET CERTIFICATE 2 not set to 1");
                                }
                                ModuleHelperTPR.Map_TestResult_Timing(get_Cert_Len_Tx_Check, GetCertificate2.QiMsgs.First().dStartTime, GetCertificate2.QiMsgs.Last().dStopTime);
                                qITest.AddTest(get_Cert_Len_Tx_Check, true);
                                // Looks up the response to GET_CERTIFICATE 2 again; the error
                                // sub-result needs it to be an ERROR message.
                                var errorMessage = ObjComm.objhelper.GetAuthMsgResponse(listofmsgs, GetCertificate2);
                                if (errorMessage != null && errorMessage.AuthMsgType == AuthenticationMsgType.ERROR)
                                {
                                    // The result starts as PASS, and the header, status and data
                                    // checks that follow each set the result and description
                                    // again.
                                    Auth_Error_Msg_Status_Check.UpdateTestResult(TestResult.PASS);

                                    // The first payload byte is taken as the message header and
                                    // compared against 0x17.
                                    if (errorMessage.Payload[0] == 0x17)
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.PASS;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Authentication Message header set to 0x17");
                                    }
                                    else
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.FAIL;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Authentication Message header not set to 0x17");
                                    }
                                    // Status and response data are read from decoded elements, not
                                    // from raw payload bytes.
                                    if (errorMessage.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Error_Response_Msg_Status).DecodedVal == 0x01)
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.PASS;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Error code set to 0x01");
                                    }
                                    else
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.FAIL;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Error code not set to 0x01");
                                    }
                                    if (errorMessage.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_Error_Response_Response_Data).DecodedVal == 0x00)
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.PASS;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Error data set to 0x00");
                                    }
                                    else
                                    {
                                        Auth_Error_Msg_Status_Check.TestResult = TestResult.FAIL;
                                        Auth_Error_Msg_Status_Check.UpdateTestDesc("Error data not set to 0x00");
                                    }
                                }
                                else
                                {
                                    Auth_Error_Msg_Status_Check.UpdateTestResult(TestResult.FAIL);
                                    Auth_Error_Msg_Status_Check.UpdateTestDesc("PTx unable to initiate Error response for GET_CERTIFICATE 2");
                                }
                                // Timing is attached only when a response exists, but the error
                                // sub-result is added in both cases.
                                if (errorMessage != null)
                                    ModuleHelperTPR.Map_TestResult_Timing(Auth_Error_Msg_Status_Check, errorMessage.QiMsgs.First().dStartTime, errorMessage.QiMsgs.Last().dStopTime);
                                qITest.AddTest(Auth_Error_Msg_Status_Check, true);
                            }
                            else
                            {
                                // With no second command, only the offset sub-result is added,
                                // marked halted.
                                get_Cert_2_Tx_Check.UpdateTestResult(TestResult.TestHalted);
                                get_Cert_2_Tx_Check.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE 2");
                                qITest.AddTest(get_Cert_2_Tx_Check, true);
                            }
                        }
                        else
                        {
                            // A first response with two payload bytes or fewer cannot supply bytes
                            // 1 and 2, so the chain halts here.
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1 with only 2 bytes");
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                            qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
                        }
                    }
                    else
                    {
                        Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PTx unable to initiate CERTIFICATE 1");
                        Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                        qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
                    }
                }
                else
                {
                    Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                    Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("Get certificate-1 sequence was not found");
                    qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results already added stay, the one in progress
                // is dropped, and ValidateTest still re-applies the result object's current
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execution, this.testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a StatusMessage with an empty element list and 1 as its second argument;
        /// ExecuteTestcase builds its own with 0 instead.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststmsg = new List<StatusMessageElement>();

            return new StatusMessage(liststmsg, 1);
        }
    }
}
