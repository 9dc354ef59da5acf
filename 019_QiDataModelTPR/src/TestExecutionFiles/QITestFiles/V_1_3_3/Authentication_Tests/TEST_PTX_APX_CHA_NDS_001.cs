/*
 * Checks that a PTx answers two authentication challenges with valid and distinct signatures.
 * Support comes from the ESDF AuthenticationSupport value or, failing that, from an operator
 * Yes/No. A supported PTx is driven through an EPP5 Rx compliance run in Section_1413_2, and the
 * messages are captured into qIvalidationhelpers. ValidateTest then routes to ValidateSubTest,
 * which checks the flow sequence, the presence of two Challenge Auth responses, the assertion
 * status of each signature, and that the r and s values differ between the two responses. An
 * unsupported PTx is failed with an applicability message.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static QiDataResultsModel.CommonHelper;
using static QiDataModelTPR.ModuleHelperTPR;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    class TEST_PTX_APX_CHA_NDS_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execute testcase
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool m_b_test = false;
            // The operator is asked only when the ESDF value is false. A Yes overrides it for this
            // run only.
            bool AuthTest = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            DialogResult ds = DialogResult.None;
            if (!AuthTest)
            {
                ds = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (ds == DialogResult.Yes)
                    AuthTest = true;
            }
            if (AuthTest)
            {
                // Starts with no channel list. Stop_Service below runs whether or not the case is
                // selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Runs in order: select the EPP5 Rx coil, start the test, prompt for power and
                    // then removal, and wait for messages.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.EPP5_Rx, false, true);
                    ObjComm.StartTestCase_V_1_3((int)Testcase_Type.Complience, CoilType.EPP5_Rx, SectionID.Section_1413_2, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Power, CoilType.EPP_Tx);
                    ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.EPP5_Rx);
                    // Waits using 30, a 10-minute delay, the current iFWmsupdateCount and the
                    // status prompts from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots AllQImsgs after the wait. ValidateSubTest reads the authentication
                    // messages from ObjComm.m_StrmSrv directly, not from this snapshot.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs, ComplianceSubtestEnum.Complience, CoilType.EPP5_Rx));
                    // Runs only inside the selected branch, after capture.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication", -1);
                // The result stays FAIL because ValidateTest does not overwrite a FAIL when there
                // is no capture.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return m_b_test;
        }

        /// <summary>
        /// Validate test
        /// </summary>
        public override bool ValidateTest()
        {
            bool validate = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult temp_testResult = testCase.TestResultObject;
                    if (temp_testResult.TestResult == TestResult.Not_Conducted)
                        temp_testResult.TestResult = TestResult.Test_Other;
                    else
                        ValidateSubTest(temp_testResult, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_5_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex?.ToString());
            }

            return validate;
        }

        /// <summary>
        /// Validate subtest
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool m_b_test = false;
            AuthenticationHelper _AuthenticationHelper = new AuthenticationHelper();
            QITestResult PTxPowerPhasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", (int)Subtest.Complience_1);
            QITestResult SimpleFlowSequence = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Simple flow sequence", (int)Subtest.Complience_2);
            QITestResult ChallAuthResponseSignature = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Challenge Auth Responses", (int)Subtest.Complience_4);
            QITestResult ChallAuthResponseDiffsig = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Signature in Challenge Auth Responses", (int)Subtest.Complience_3);
            QITestResult ChallAuthDiffsig = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Signature in Challenge Auth Responses are different", (int)Subtest.Complience_6);

            QIPhaseControl tempQIPhase_PowerPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power);

            if (tempQIPhase_PowerPhase != null)
            {
                // Both lookups write into SimpleFlowSequence and use index 0 of their message
                // type.
                ObjComm.objhelper.ValidateAuthExpectedMsgs(SimpleFlowSequence, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_Init_Request, 0, true);
                ObjComm.objhelper.ValidateAuthExpectedMsgs(SimpleFlowSequence, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, false);

                // Fresh QITestResult objects discard these results. The calls serve only to fetch
                // messages, with indexes 0 and 1 picking the first and second
                // Challenge_Auth_Responses.
                ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authentication_Completion_Request, 0, true);
                AppFrameWork.AuthMsg firstChallengeauth = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Responses, 0, false);
                AppFrameWork.AuthMsg secondChallengeauth = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Responses, 1, false);
                testobj.AddTest(SimpleFlowSequence, true);

                if (firstChallengeauth != null)
                {
                    ChallAuthResponseSignature.UpdateTestResult(TestResult.PASS);
                    ChallAuthResponseSignature.UpdateTestDesc("Challenge Auth response sequence 1 found at " + StaticHelpers.FormatTime(firstChallengeauth.dStartTime), -1);
                }
                else
                {
                    ChallAuthResponseSignature.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ChallAuthResponseSignature.UpdateTestDesc("Challenge Auth response sequence 1 was not found.", -1);
                }
                // Runs after the first block on the same subtest. The final result is whatever
                // UpdateTestResult makes of the two updates, for example when response 1 is
                // missing but response 2 is found.
                if (secondChallengeauth != null)
                {
                    ChallAuthResponseSignature.UpdateTestResult(TestResult.PASS);
                    ChallAuthResponseSignature.UpdateTestDesc("Challenge Auth response sequence 2 found at " + StaticHelpers.FormatTime(secondChallengeauth.dStartTime), -1);
                }
                else
                {
                    ChallAuthResponseSignature.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ChallAuthResponseSignature.UpdateTestDesc("Challenge Auth response sequence 2 was not found.", -1);
                }
                testobj.AddTest(ChallAuthResponseSignature, true);
                List<AssersionMsg> FWAssersionMsgs = new List<AssersionMsg>();
                // Reads qIvalidationhelpers[0] directly, not the qIvalidationhelper parameter, and
                // keeps only assertions whose packet type is Challenge_Auth.
                for (int i = 0; i < qIvalidationhelpers[0].FWassersionMsgs.Count; i++)
                {
                    if (qIvalidationhelpers[0].FWassersionMsgs[i].AuthPktType == Auth_Pkt_Type.Challenge_Auth)
                        FWAssersionMsgs.Add(qIvalidationhelpers[0].FWassersionMsgs[i]);
                }
                if (FWAssersionMsgs.Count > 0)
                {
                    // Exactly one assertion gives INCONCLUSIVE. Two or more check the first two.
                    if (FWAssersionMsgs.Count > 1)
                    {
                        for (int j = 0, k = 0; k < FWAssersionMsgs.Count; k++)
                        {
                            // Only assertions at positions 0 and 1 are checked, and j counts them
                            // as response 1 and 2. Later assertions are skipped.
                            if (k < 2)
                            {
                                j++;
                                if (FWAssersionMsgs[k].AuthStat == Auth_Status.Pass)
                                {
                                    ChallAuthResponseDiffsig.UpdateTestResult(TestResult.PASS);
                                    ChallAuthResponseDiffsig.UpdateTestDesc($"Observed signature in Challenge Auth response {j} is valid in protocol sequence", -1);

                                }
                                else
                                {
                                    ChallAuthResponseDiffsig.UpdateTestDesc($"Observed signature in Challenge Auth response {j} is not valid in protocol sequence", -1);
                                    ChallAuthResponseDiffsig.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                        }
                    }
                    else
                    {
                        ChallAuthResponseDiffsig.UpdateTestResult(TestResult.INCONCLUSIVE);
                        ChallAuthResponseDiffsig.UpdateTestDesc("Challenge Auth response was not observed two times, Verify the setup and rerun.", -1);
                    }

                    testobj.AddTest(ChallAuthResponseDiffsig, true);
                    // The r and s comparison runs only when exactly two responses exist. With one
                    // or three, ChallAuthDiffsig is never added.
                    List<AppFrameWork.AuthMsg> auth_Msgs = ObjComm.m_StrmSrv.AuthMsgList.FindAll(msg => msg.AuthMsgType == AuthenticationMsgType.Challenge_Auth_Responses);
                    if (auth_Msgs.Count == 2)
                    {
                        var authMsg_Signature_Challenge_Auth_Response_1 = auth_Msgs[0].msgElements.GetMsgElement(MsgDecodedEnum.Challenge_Auth_Response_Signature_Value_R);
                        var authMsg_Signature_Challenge_Auth_Response_2 = auth_Msgs[1].msgElements.GetMsgElement(MsgDecodedEnum.Challenge_Auth_Response_Signature_Value_R);
                        var authMsg_Generator_Parameter_Challenge_Auth_Response_1 = auth_Msgs[0].msgElements.GetMsgElement(MsgDecodedEnum.Challenge_Auth_Response_Signature_Value_S);
                        var authMsg_Generator_Parameter_Challenge_Auth_Response_2 = auth_Msgs[1].msgElements.GetMsgElement(MsgDecodedEnum.Challenge_Auth_Response_Signature_Value_S);
                        // Both comparisons write into ChallAuthDiffsig, first for r and then for
                        // s. A PASS after both gets the summary description below.
                        bool value1 = ObjComm.objhelper.CompareSignatures(authMsg_Signature_Challenge_Auth_Response_1.PayloadBytes, authMsg_Signature_Challenge_Auth_Response_2.PayloadBytes, "signature 'r'", ChallAuthDiffsig);
                        bool value2 = ObjComm.objhelper.CompareSignatures(authMsg_Generator_Parameter_Challenge_Auth_Response_1.PayloadBytes, authMsg_Generator_Parameter_Challenge_Auth_Response_2.PayloadBytes, "signature 's'", ChallAuthDiffsig);
                        if (ChallAuthDiffsig.TestResult == TestResult.PASS)
                            ChallAuthDiffsig.UpdateTestDesc("Signatures contained in the two Challenge Auth responses are different.", -1);
                        testobj.AddTest(ChallAuthDiffsig, true);
                    }
                    
                }
                else
                {
                    // No Challenge_Auth assertion at all marks SimpleFlowSequence, already added
                    // above, as FAIL and passes it to AddTest again.
                    SimpleFlowSequence.UpdateTestDesc("Challenge Auth response is not found in the protocol sequence", -1);
                    SimpleFlowSequence.UpdateTestResult(TestResult.FAIL);

                    testobj.AddTest(SimpleFlowSequence, true);
                }
            }
            else
            {
                PTxPowerPhasetest.UpdateTestResult(TestResult.INCONCLUSIVE);
                PTxPowerPhasetest.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                testobj.AddTest(PTxPowerPhasetest, true);
            }
            return m_b_test;
        }

        /// <summary>
        /// Add subtest status msgs
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> AllstatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Authentication, false, 1, MsgDecodedEnum.Value_System, null);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            AllstatusMessageElements.Add(statusMessageElement);
            StatusMessage PTX_9_2_5_1TC1statusMsg = new StatusMessage(AllstatusMessageElements, 3);
            return PTX_9_2_5_1TC1statusMsg;
        }
    }
}
