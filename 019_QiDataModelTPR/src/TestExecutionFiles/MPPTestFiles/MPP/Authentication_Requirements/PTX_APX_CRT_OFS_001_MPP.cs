/*
 * Checks that a GET_CERTIFICATE request at offset 0x600 is sent and answered with a certificate
 * part. ExecuteTestcase gates on the ESDF authentication flag or an operator Yes. It then sets the
 * tester's offset MSB to 6 and LSB to 0, cycles the tester inactive then active, and stores the
 * captured messages in a helper. ValidateTest runs ValidateSubTest on the first helper.
 * ValidateSubTest first confirms the captured command carries offset 0x600, then takes the
 * certificate data from its response and checks the leading bytes, adding up to two sub-results to
 * the test case's result object.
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
    public class PTX_APX_CRT_OFS_001_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// No pre-execution work is done, and PreValidationCheck returns true, so validation is
        /// never blocked here.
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
            // Same gate as the other authentication cases: the ESDF flag, or an operator Yes when
            // it is false.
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

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.InRange;
                    ObjComm.startTestCase_MPP(3, coilType, MPP_TestCase_Phase.Authentication);
                    // Offset MSB 6 and LSB 0 combine to (6 << 8) | 0 = 0x600, the value
                    // ValidateSubTest requires.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_GetCertificateCommandOffsetMSB, 6);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Authentication_GetCertificateCommandOffsetLSB, 0);
                    // The tester is cycled inactive then active after the fields are set, so the
                    // capture that follows uses them.
                    ObjComm.Pol_UserInteractions(TestAction.InActive);
                    ObjComm.Pol_UserInteractions(TestAction.Active, coilType);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // An unselected case never reaches here, which leaves the helper list empty
                    // and the result halted in ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.APR, coilType));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL is kept by ValidateTest, which only replaces non-FAIL results with
                // halted.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;


            // Validates the first helper only; the verdict is held in the result object and
            // re-applied.
            if (qIvalidationhelpers.Count > 0)
            {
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
            // Sub-result 1 judges the request and sub-result 2 its response. The second is only
            // reached when the offset matches or an exception occurs.
            var GET_CERTIFICATE_PTX_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify GET_CERTIFICATE 1", 1);
            var Prod_Unit_Cert_Part_PRX_Check = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of GET_CERTIFICATE 1", 2);

            try
            {
                List<AuthMsg> listofmsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // The first GET_CERTIFICATE in list order is the one checked.
                var GET_CERT_Auth_Msg = listofmsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.Get_Certificate_command);
                if (GET_CERT_Auth_Msg != null)
                {
                    var Offset_MSB_Ptx = GET_CERT_Auth_Msg.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_GetCertificateCommandOffsetMSB);
                    var Offset_LSB_Ptx = GET_CERT_Auth_Msg.msgElements.GetMsgElement(MsgDecodedEnum.Authentication_GetCertificateCommandOffsetLSB);
                    // The offset is built from parameter values, not raw payload. MSB 6 and LSB 0
                    // give 0x600, while MSB 0 and LSB 6 would give 6 and halt the test.
                    int offset = (Offset_MSB_Ptx.ParamValue << 8) | Offset_LSB_Ptx.ParamValue;
                    if (offset == 0x600)
                    {
                        GET_CERTIFICATE_PTX_Check.UpdateTestResult(TestResult.PASS);
                        // The description includes the command's start time formatted in
                        // milliseconds.
                        GET_CERTIFICATE_PTX_Check.UpdateTestDesc("GET CERTIFICATE message with offset set to 0x600 was found at " + StaticHelpers.FormatTime(GET_CERT_Auth_Msg.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Timing(GET_CERTIFICATE_PTX_Check, GET_CERT_Auth_Msg.QiMsgs.First().dStartTime, GET_CERT_Auth_Msg.QiMsgs.Last().dStopTime);
                        // The request sub-result is added before the response is examined, so it
                        // stays even if a later step throws.
                        qITest.AddTest(GET_CERTIFICATE_PTX_Check, true);

                        var GET_CERT_Response_Auth_Msg = ObjComm.objhelper.GetAuthMsgResponse(listofmsgs, GET_CERT_Auth_Msg);
                        // The certificate data element is looked up only when a response exists. A
                        // null response and a missing element both lead to the halted branch.
                        var Certificate_Data = GET_CERT_Response_Auth_Msg != null ? ObjComm.objhelper.GetQIdecodedElement(GET_CERT_Response_Auth_Msg.msgElements, MsgDecodedEnum.Authentication_CertificateResponse_CertificateData) : null;
                        if (Certificate_Data != null)
                        {
                            // The part must begin with 0x30 0x82 or 0x31 0x82. Fewer than two
                            // payload bytes are reported as a failure.
                            if (Certificate_Data.PayloadBytes.Count() >= 2 && ((Certificate_Data.PayloadBytes[0] == 0x30 && Certificate_Data.PayloadBytes[1] == 0x82)
                                || (Certificate_Data.PayloadBytes[0] == 0x31 && Certificate_Data.PayloadBytes[1] == 0x82)))
                            {
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.PASS);
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("Certificate response contains requested part of product unit certificate");
                            }
                            else
                            {
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.FAIL);
                                Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("Certificate response does not contains requested part of product unit certificate");
                            }
                            if (GET_CERT_Response_Auth_Msg != null)
                                ModuleHelperTPR.Map_TestResult_Timing(Prod_Unit_Cert_Part_PRX_Check, GET_CERT_Response_Auth_Msg.QiMsgs.First().dStartTime, GET_CERT_Response_Auth_Msg.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            // Missing certificate data halts rather than fails.
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                            Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("PRODUCT UNIT CERTIFICATE message was not found, verify setup and rerun");
                        }
                        qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
                    }
                    else
                    {
                        // A different offset means the request does not match what ExecuteTestcase
                        // configured, so the test halts and the response check is skipped.
                        GET_CERTIFICATE_PTX_Check.UpdateTestResult(TestResult.TestHalted);
                        GET_CERTIFICATE_PTX_Check.UpdateTestDesc("Offset not set to 0x600 in GET CERTIFICATE message, verify setup and rerun");
                        qITest.AddTest(GET_CERTIFICATE_PTX_Check, true);
                    }
                }
                else
                {
                    GET_CERTIFICATE_PTX_Check.UpdateTestResult(TestResult.TestHalted);
                    GET_CERTIFICATE_PTX_Check.UpdateTestDesc("Get certificate sequence was not found");
                    qITest.AddTest(GET_CERTIFICATE_PTX_Check, true);
                }
            }
            catch (Exception ex)
            {
                // Besides logging, an exception records the response sub-result as halted, so
                // validation still leaves a visible outcome.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Execution, this.testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex);
                Prod_Unit_Cert_Part_PRX_Check.UpdateTestResult(TestResult.TestHalted);
                Prod_Unit_Cert_Part_PRX_Check.UpdateTestDesc("Could not validate GET CERTIFICATE messages, verify setup and rerun");
                qITest.AddTest(Prod_Unit_Cert_Part_PRX_Check, true);
            }

            return retVal;
        }

        /// <summary>
        /// Returns a StatusMessage with no elements and 1; ExecuteTestcase builds its own with 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> liststmsg = new List<StatusMessageElement>();

            return new StatusMessage(liststmsg, 1);
        }
    }
}
