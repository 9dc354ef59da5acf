/*
 * Runs an authentication scenario in which the tester is configured with an unpopulated slot
 * number and caching enabled, then checks that the power transmitter answers the CHALLENGE with an
 * ERROR whose INVALID_REQUEST element is 1. ExecuteTestcase decides applicability from the ESDF
 * flag or an operator prompt, skips the case when four coils are listed, drives the capture and
 * stores it in qIvalidationhelpers. ValidateTest then calls ValidateSubTest, which reads the
 * stream service's authentication messages and adds up to two subtests. The isExecutionskipped
 * field links the skip in ExecuteTestcase to ValidateTest.
 */
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CRT_IRE_CHA_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Set only on the all-slots-populated skip, so ValidateTest can tell a deliberate skip
        /// apart from a run that captured nothing.
        /// </summary>
        private bool isExecutionskipped = false;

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
            // The operator is asked only when the ESDF flag is false; a Yes enables the case, a No
            // leaves it not applicable.
            bool bIsAuthusSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.IsAuthenticationSupported);
            DialogResult dialogstatus = DialogResult.None;
            if (bIsAuthusSupported == false)
            {
                dialogstatus = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dialogstatus == DialogResult.Yes) bIsAuthusSupported = true;
            }
            if (bIsAuthusSupported)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The skip needs the ESDF coil list to exist and hold exactly four entries; a
                    // missing list or any other count carries on to slot selection.
                    if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.AvailableCoils, out List<string> availableCoils) && availableCoils.Count == 4)
                    {
                        testCase.TestResultObject.UpdateTestDesc($"Power Transmitter has all slots populated");
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        isExecutionskipped = true;
                        // Returning here happens before Start_Service, so no service is left
                        // running.
                        return false;
                    }
                    // The slot chosen here is the value written into the slot-number field in
                    // either branch below.
                    int UnpopulatedSlotnumber = ObjComm.objhelper.SelectUnpopulatedSlot();
                    ObjComm.Start_Service(testCase.TestId.ToString());
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Sync_FW)
                    {
                        var requestedCoilType = CoilType.Induction_IPP_1;
                        // In MPP mode the slot number and caching are set after startTestCase_MPP,
                        // whereas the other branch sets them before StartTestCase_V_1_3.
                        ObjComm.startTestCase_MPP(15, requestedCoilType, MPP_TestCase_Phase.Power_Transfer_Phase);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.Segment, UnpopulatedSlotnumber); //set Slot Number
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true); //Enable Caching
                        ObjComm.Pol_UserInteractions(TestAction.ONLINE, CoilType.Active);
                        ObjComm.Pol_UserInteractions(TestAction.OFFLINE,requestedCoilType);
                        // Waits with the fixed 300 and an empty StatusMessage with 0; the other
                        // branch uses the ten-minute timing parameter and AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, requestedCoilType));
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A30, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.SegmentsESR, UnpopulatedSlotnumber); //set Slot Number
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true); //Enable Caching
                        // authrequiredsteps is 1 here; PTX_APX_CRT_IRE_CHA_002 passes 2 and is
                        // otherwise the same in this branch.
                        ObjComm.StartTestCase_V_1_3(10, CoilType.A30, SectionID.MainATF, false, true, authrequiredsteps: 1);
                        ObjComm.Pol_UserInteractions(TestAction.ONLINE, CoilType.Active, true);
                        // Pauses between the ONLINE and OFFLINE interactions.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.OFFLINE, CoilType.A30, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.A30));
                        // Caching is turned off again after capture in this branch only; the MPP
                        // branch leaves it as it was set.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false); //Disable Caching
                    }
                }
                // Stop_Service runs whenever authentication applies, including when the test was
                // not selected and Start_Service was not reached.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc($"Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return breturn;
        }
        public override bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only element 0 of qIvalidationhelpers is passed on, and the subtest reads its
                // messages from the stream service, not from the helper.
                breturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if ((testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED) && isExecutionskipped==false)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
            }
            return breturn;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;
            // Subtest 1 judges whether the reply is an ERROR; subtest 2, the error code, is added
            // only when it is.
            var ResquestTestResult = new QITestResult("Verify Response of CHALLENGE", 1);
            var ErrorResultTestResult = new QITestResult("Verify ERROR CODE", 2);
            try
            {
                List<AuthMsg> authmsglist = ObjComm.m_StrmSrv.AuthMsgList;
                // The first CHALLENGE in the list is the one judged; List.Find gives null when
                // there is none.
                AuthMsg Challenge = authmsglist.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE);
                if (Challenge != null)
                {
                    // GetAuthMsgResponse pairs the challenge with its reply; a null reply fails
                    // subtest 1, the same as a non-ERROR reply.
                    AuthMsg ChallengeResponse = ObjComm.objhelper.GetAuthMsgResponse(authmsglist, Challenge);
                    if (ChallengeResponse != null)
                    {
                        if (ChallengeResponse.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            ResquestTestResult.UpdateTestResult(TestResult.PASS);
                            ResquestTestResult.UpdateTestDesc("PTx initiated Error response for CHALLENGE");
                            qITest.AddTest(ResquestTestResult);
                            // Subtest 2 starts as PASS and is lowered only by the check below.
                            ErrorResultTestResult.UpdateTestResult(TestResult.PASS);
                            // For example, a decoded value of 1 keeps PASS with "Error code set to
                            // 0x01", while 2 sets FAIL with "Error code not set to 0x01".
                            if (ChallengeResponse.msgElements.GetMsgElement(MsgDecodedEnum.INVALID_REQUEST).DecodedVal != 1)
                            {
                                // TestResult is assigned directly, and the PASS test below reads
                                // it back to choose the description.
                                ErrorResultTestResult.TestResult = TestResult.FAIL;
                                ErrorResultTestResult.UpdateTestDesc("Error code not set to 0x01");
                            }
                            if (ErrorResultTestResult.TestResult == TestResult.PASS) ErrorResultTestResult.UpdateTestDesc("Error code set to 0x01");
                            qITest.AddTest(ErrorResultTestResult);
                        }
                        else
                        {
                            ResquestTestResult.UpdateTestResult(TestResult.FAIL);
                            ResquestTestResult.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                            qITest.AddTest(ResquestTestResult);
                        }
                    }
                    else
                    {
                        ResquestTestResult.UpdateTestResult(TestResult.FAIL);
                        ResquestTestResult.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE");
                        qITest.AddTest(ResquestTestResult);
                    }
                }
                else
                {
                    // A missing challenge is an Error rather than FAIL, since the tester never
                    // issued it.
                    ResquestTestResult.UpdateTestResult(TestResult.Error);
                    ResquestTestResult.UpdateTestDesc("Tester unable to initiate CHALLENGE");
                    qITest.AddTest(ResquestTestResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; subtests already added stay on the test
                // case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex);
            }
            return breturn;
        }

        /// <summary>
        /// Builds an empty status element list with 1, which differs from the MPP branch's inline
        /// StatusMessage only in that value.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ElementList = new List<StatusMessageElement>();
            return new StatusMessage(ElementList, 1);
        }
    }
}
