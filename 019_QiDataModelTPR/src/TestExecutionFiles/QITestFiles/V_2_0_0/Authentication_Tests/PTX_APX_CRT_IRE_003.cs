/*
 * Runs an authentication scenario against a power transmitter and checks that a GET_CERTIFICATE
 * request is answered with an ERROR carrying INVALID_REQUEST. ExecuteTestcase decides whether the
 * case applies from the ESDF flag or an operator prompt, configures the tester's authentication
 * fields, drives the device online and offline, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest runs afterwards; when a capture exists it delegates to
 * ValidateSubTest, which reads the stream service's authentication message list and adds one
 * subtest to the test case. Start_Service and Stop_Service, keyed by the test id, bracket the
 * whole capture.
 */
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CRT_IRE_003 : TCExecutionAbstract
    {

        /// <summary>
        /// PreExecutionCheck does nothing, and PreValidationCheck always lets validation proceed,
        /// so applicability is decided inside ExecuteTestcase.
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
            bool breturn = false;
            // The ESDF flag is read first, and the operator is asked only when it is false, so a
            // Yes can enable the case but a No can never override an ESDF true.
            bool bIsAuthusSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.IsAuthenticationSupported);
            DialogResult dialogstatus = DialogResult.None;
            if (bIsAuthusSupported == false)
            {
                dialogstatus = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dialogstatus == DialogResult.Yes) bIsAuthusSupported = true;
            }
            if (bIsAuthusSupported)
            {
                // The service starts before the selection check, so it is started and stopped at
                // the end of this block even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP firmware mode uses the V2.0 field setter and the MPP start call; every
                    // other mode selects coil A30 and goes through the V1.3 start call.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Sync_FW)
                    {
                        var requestedCoilType = CoilType.Induction_IPP_1;
                        ObjComm.startTestCase_MPP(5, requestedCoilType, MPP_TestCase_Phase.Power_Transfer_Phase);
                        ObjComm.Pol_UserInteractions(TestAction.ONLINE, CoilType.Active);
                        // In this branch the authentication fields are set after the ONLINE
                        // interaction, whereas the other branch sets them before its test case
                        // starts.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Neg, 7); //Set byte field for USE as 0x07 - Renwable
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.PowerCapability, 192); //192 is equal to 1.5 W - Set PTx Transfer capability 1.5 W
                        ObjComm.Pol_UserInteractions(TestAction.OFFLINE, requestedCoilType);
                        // Waits for valid messages using the fixed 300 and an empty StatusMessage
                        // with 0, where the other branch uses the ten-minute timing parameter and
                        // AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Stores one helper holding whatever Getupdatedmsgs returns; ValidateTest
                        // only checks that the list is non-empty and passes element 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, requestedCoilType));
                    }
                    else
                    {
                        // Coil A30 is selected before any field is configured, matching the coil
                        // given to StartTestCase_V_1_3 and to the OFFLINE interaction.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A30, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.PowerCapabilityESR, 64); //Set byte field for PTx Transfer capability 64 as 0.5 W
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Neg, 7); //Set byte field for USE as 0x07 - Renwable
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.PowerCapability, 192); //192 is equal to 1.5 W - Set PTx Transfer capability 1.5 W
                        ObjComm.StartTestCase_V_1_3(12, CoilType.A30, SectionID.MainATF, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.ONLINE, CoilType.Active, true);
                        // Pauses between the ONLINE and OFFLINE interactions.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.OFFLINE, CoilType.A30, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.A30));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // When authentication does not apply, no service is started and the result is set
                // to NA with this description.
                testCase.TestResultObject.UpdateTestDesc($"Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            // Returns false on every path; the outcome is carried on testCase.TestResultObject,
            // not in the return value.
            return breturn;
        }
        public override bool ValidateTest()
        {
            bool breturn = false;
            // A non-empty helper list means a capture was stored, so the detailed check runs and
            // its subtest is attached to the test case's result object.
            if (qIvalidationhelpers.Count > 0)
            {
                breturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
            }
            return breturn;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;
            // A single subtest numbered 1 is built here and attached to the test case at the end
            // of the try block.
            var ResquestTestResult = new QITestResult("Verify Response of GET_CERTIFICATE", 1);
            try
            {
                // Messages come from the stream service's AuthMsgList rather than from the helper
                // passed in.
                List<AuthMsg> authmsglist = ObjComm.m_StrmSrv.AuthMsgList;
                // List.Find returns the first GET_CERTIFICATE or null, so only the earliest
                // request in the list is judged.
                AuthMsg GetCertificate = authmsglist.Find(x=>x.AuthMsgType==AuthenticationMsgType.GET_CERTIFICATE);
                if (GetCertificate != null)
                {
                    // Timing is taken from the request's first message start and last message
                    // stop; if QiMsgs were empty, First would throw and the catch would log
                    // without adding the subtest.
                    ModuleHelperTPR.Map_TestResult_Timing(ResquestTestResult, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);
                    // Any ERROR starting after the request only gates the next step; the verdict
                    // comes from GetAuthMsgResponse below, which can return a different message.
                    AuthMsg ResponseCert = authmsglist.Find(x => (x.AuthMsgType == AuthenticationMsgType.ERROR) && (x.dStartTime > GetCertificate.dStartTime));
                    if (ResponseCert != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(ResquestTestResult, ResponseCert.QiMsgs.First().dStartTime, ResponseCert.QiMsgs.Last().dStopTime);
                        AuthMsg ResponseForCertReq = ObjComm.objhelper.GetAuthMsgResponse(authmsglist, GetCertificate);
                        if ((ResponseForCertReq != null) && (ResponseForCertReq.AuthMsgType == AuthenticationMsgType.ERROR))
                        {
                            // Both decoded fields must match: INVALID_REQUEST 1 with
                            // NEGOTIATED_QUOTE 0 passes, while INVALID_REQUEST 1 with
                            // NEGOTIATED_QUOTE 2 fails.
                            if ((ResponseForCertReq.msgElements.GetMsgElement(MsgDecodedEnum.INVALID_REQUEST).DecodedVal ==1) && (ResponseForCertReq.msgElements.GetMsgElement(MsgDecodedEnum.NEGOTIATED_QUOTE).DecodedVal == 0x00))
                            {
                                ResquestTestResult.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                ResquestTestResult.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                ResquestTestResult.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                ResquestTestResult.UpdateTestResult(TestResult.FAIL);
                            }
                            // The paired response's timing is mapped whether the verdict was PASS
                            // or FAIL.
                            ModuleHelperTPR.Map_TestResult_Timing(ResquestTestResult, ResponseForCertReq.QiMsgs.First().dStartTime, ResponseForCertReq.QiMsgs.Last().dStopTime);
                        }
                        else
                        {
                            // Reached when the paired response is absent or is not an ERROR.
                            ResquestTestResult.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            ResquestTestResult.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        ResquestTestResult.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        ResquestTestResult.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A missing request is reported as an Error rather than FAIL, since the tester
                    // never issued it.
                    ResquestTestResult.UpdateTestResult(TestResult.Error);
                    ResquestTestResult.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                }
                // Runs only when nothing above threw, so an exception leaves the test case without
                // this subtest.
                qITest.AddTest(ResquestTestResult);
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the test case name and swallowed; the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex);
            }
            return breturn;
        }

        /// <summary>
        /// Builds an empty status element list with 1 as its second argument, which differs from
        /// the MPP branch's inline StatusMessage only in that value.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ElementList = new List<StatusMessageElement>();
            return new StatusMessage(ElementList, 1);
        }
    }
}
